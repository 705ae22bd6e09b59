/*
 * Starts, cancels and queries jobs for file requests; creating returns a string id, cancelling
 * takes an orchestration id.
 */
namespace BraroLio.Portal.Service.FileCreationServices;

public interface IRequestJobProvider
{
    Task<string> CreateJobAsync(int requestId);
    Task CancelJob(string orchestrationId);
    Task<string> GetStatus(int fileRequestId);
}
