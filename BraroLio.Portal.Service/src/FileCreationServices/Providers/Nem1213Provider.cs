/*
 * Serves NEM12 and NEM13 downloads through one request by delegating to an inner provider for each
 * format. Child requests from both providers are collected on the same parent, and each child's
 * zip path is prefixed with its request type. Time estimates from the two providers are added
 * together.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service.FileCreationServices.Providers;

internal class Nem1213Provider: AccountCsvSiteBasedProvider
{
    private readonly Nem12Provider _nem12Provider;
    private readonly Nem13Provider _nem13Provider;

    /// <summary>
    /// Both inner providers are created and initialised with the same parent service; the other
    /// constructor takes providers that are already set up.
    /// </summary>
    public Nem1213Provider(MasterService parent)
    {
        _nem12Provider = new Nem12Provider();
        _nem12Provider.Init(parent);

        _nem13Provider = new Nem13Provider();
        _nem13Provider.Init(parent);
    }

    public Nem1213Provider(Nem12Provider nem12Provider, Nem13Provider nem13Provider)
    {
        _nem12Provider = nem12Provider;
        _nem13Provider = nem13Provider;
    }

    /// <summary>
    /// Dispatches on the request type, and any type other than NEM12 or NEM13 throws.
    /// </summary>
    internal override Task<(string payload, bool dataComplete)> CreateCsvPayload(FileRequestDownload request)
    {
        if (request.RequestType == FileRequestType.NEM12)
        {
            return _nem12Provider.CreateCsvPayload(request);
        }
        else if (request.RequestType == FileRequestType.NEM13)
        {
            return _nem13Provider.CreateCsvPayload(request);
        }

        throw new Exception("Invalid request type");
    }

    internal override async Task CreateChildRequests(FileRequestDownload request)
    {
        // Both providers add their children to the same ChildRequests list.
        await _nem12Provider.CreateChildRequests(request);
        await _nem13Provider.CreateChildRequests(request);

        foreach (var childRequest in request.ChildRequests)
        {
            // The prefix places each child's file in a folder named after its request type inside
            // the zip.
            childRequest.ZipFilePath = $"{childRequest.RequestType}/{childRequest.ZipFilePath}";
        }

        // With no children, the status is left as it was.
        if (request.ChildRequests.Count != 0)
        {
            if (request.ChildRequests.All(x => x.Status == FileDownloadStatus.Completed))
            {
                request.Status = FileDownloadStatus.Completed;
            }
            else
            {
                request.Status = FileDownloadStatus.Unprocessed;
            }
        }

        // The estimate is the sum of all child estimates plus the inherited allowance for an
        // existing file.
        request.TimeEstimatedSeconds = request.ChildRequests.Sum(x => x.TimeEstimatedSeconds) + EstimatedTimeForExistingFile;
    }

    internal override async Task<int> GetEstimatedTime(FileRequestDownload request)
    {
        var nem12Time = await _nem12Provider.GetEstimatedTime(request);
        var nem13Time = await _nem13Provider.GetEstimatedTime(request);

        return nem12Time + nem13Time;
    }
}
