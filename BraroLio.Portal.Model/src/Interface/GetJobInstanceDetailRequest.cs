/*
 * Request naming a job execution by id, with an optional sequence number.
 */
namespace BraroLio.Portal.Model.Interface;


public class GetJobInstanceDetailRequest
{
    public string ExecutionId { get; set; }

    public long? Seq { get; set; }

}
