namespace BraroLio.Portal.Model.Interface;

// class: JobRunDataDto
public class JobRunDataDto
{
    /// <summary>
    /// The only field so far. The other JobRun types have no members yet.
    /// </summary>
    public int JobRunId { get; set; }
}
    
// class: JobRunItemDto
public class JobRunItemDto
{
}
    
// class: JobRunUpdateDto
public class JobRunUpdateDto
{
}
    
// class: JobRunQueryDto
public class JobRunQueryDto : QueryRequest
{
}         

// class: JobRunNodeDto
public class JobRunNodeDto
{
}
