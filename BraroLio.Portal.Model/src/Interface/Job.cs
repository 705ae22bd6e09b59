namespace BraroLio.Portal.Model.Interface;

// class: JobDataDto
public class JobDataDto
{
}
    
// class: JobItemDto
public class JobItemDto
{
}
    
// class: JobUpdateDto
public class JobUpdateDto
{
}
    
// class: JobQueryDto
public class JobQueryDto : QueryRequest
{
}         

// class: JobNodeDto
public class JobNodeDto
{
}
