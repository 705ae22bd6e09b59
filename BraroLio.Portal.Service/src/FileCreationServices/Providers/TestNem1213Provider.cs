/*
 * Test provider that combines NEM12 and NEM13 work for one request: payload creation goes to
 * whichever inner provider matches the request type, child requests from both providers land in
 * the same request, and time estimates add both providers' results.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service.FileCreationServices.Providers;

internal class TestNem1213Provider : AccountCsvSiteBasedProvider
{
    private readonly TestNem12Provider _nem12Provider;
    private readonly TestNem13Provider _nem13Provider;
    
    public TestNem1213Provider(TestNem12Provider nem12Provider, TestNem13Provider nem13Provider)
    {
        _nem12Provider = nem12Provider;
        _nem13Provider = nem13Provider;
    }
    
    internal override Task<(string, bool)> CreateCsvPayload(FileRequestDownload request)
    {
        if (request.RequestType == Model.Enums.FileRequestType.Nem12)
        {
            return _nem12Provider.CreateCsvPayload(request);
        }
        
        if (request.RequestType == Model.Enums.FileRequestType.Nem13)
        {
            return _nem13Provider.CreateCsvPayload(request);
        }
        
        throw new Exception("Invalid request type");
    }

    internal override async Task CreateChildRequests(FileRequestDownload request)
    {
        // Both calls append to the same ChildRequests list; any status or estimate the inner
        // providers set is overwritten below using the combined list.
        await _nem12Provider.CreateChildRequests(request);
        await _nem13Provider.CreateChildRequests(request);

        foreach (var childRequest in request.ChildRequests)
        {
            // Prefixing with the request type gives each provider's children their own folder in
            // the zip, e.g. "Nem13Hhr/" for NEM13 children.
            childRequest.ZipFilePath = $"{childRequest.RequestType}/{childRequest.ZipFilePath}";
        }
        
        // With no children the status is left as it was; otherwise it is Complete only when every
        // child is Complete.
        if (request.ChildRequests.Count > 0)
        {
            if (request.ChildRequests.All(x => x.Status == FileDownloadStatus.Complete))
            {
                request.Status = FileDownloadStatus.Complete;
            }
            else
            {
                request.Status = FileDownloadStatus.NotBegun;
            }
        }
        request.TimeEstimatedSeconds = request.ChildRequests.Sum(x => x.TimeEstimatedSeconds) + EstimatedTimeForExistingFile;
    }

    internal override async Task<int> GetEstimatedTime(FileRequestDownload request)
    {
        var nem12Time = await _nem12Provider.GetEstimatedTime(request);
        var nem13Time = await _nem13Provider.GetEstimatedTime(request);
        return nem12Time + nem13Time;
    }
}
