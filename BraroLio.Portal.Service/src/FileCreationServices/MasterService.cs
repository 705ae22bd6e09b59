/*
 * Drives file download requests through their life cycle: creation, job queueing, cancellation and
 * processing. Each operation reaches storage and the job system through Dependencies.
 * Type-specific work goes to the provider that ProviderManager returns for the request's
 * RequestType. CreateFileRequestAsync validates a request, saves it and gives it an
 * OrchestrationId from the job system. ProcessRequestAsync later handles it and maps the
 * provider's outcome to a stored status. CancelFileRequest stops the job and marks the request and
 * its children Cancelled, and ProcessRequestAsync then honours that for child requests.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Humanizer;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Portal.Service.FileCreationServices
{
    public class MasterService
    {
        /// <summary>
        /// Supplies Database and JobSystem, the only storage and job back ends the methods here
        /// use.
        /// </summary>
        public IFileRequestServiceDependencies Dependencies { get; init; }
        internal FileRequestProviderManager ProviderManager { get; init; }

        public MasterService(IFileRequestServiceDependencies dependencies)
        {
            Dependencies = dependencies;
            // The manager gets this instance as parent, so providers are built with a way
            // back into this service.
            ProviderManager = new(parent: this, dependencies);
        }


        /// <summary>
        /// With ValidateOnly set, the validated entity is returned without being saved or queued. A
        /// request that validates as already Completed, or as Failed, is saved once and no job is
        /// created for it.
        /// </summary>
        public async Task<FileDownloadRequestDataDto> CreateFileRequestAsync<T>(FileDownloadRequestCreateExtendedDto<T> payloadRequest) where T : FileDownloadRequestBase
        {
            try
            {
                var requestType = payloadRequest.RequestType;

                // The provider for the request type does the validation and builds the entity,
                // including its Status; this method only acts on that Status afterwards.
                var requestEntity = await ProviderManager.GetProvider(requestType).ValidateAsync(payloadRequest);


                if (payloadRequest.Request.ValidateOnly)
                {
                    return (FileDownloadRequestDataDto)requestEntity;
                }


                // Example: a request that validates with any status other than Completed or Failed
                // is saved with its child requests and gets a job. One that validates as Completed
                // skips this block, gets no OrchestrationId and is saved only by the save below.
                if (requestEntity.Status != FileDownloadStatus.Completed && requestEntity.Status != FileDownloadStatus.Failed)
                {
                    //start the job order 


                    await Dependencies.Database.SaveFileRequest(requestEntity, isSaveChildRequest: true);

                    // The entity is saved before the job is created, so the job refers to a
                    // request that is already stored.
                    var orchestrationId = await Dependencies.JobSystem.CreateJobAsync(requestEntity.FileRequestId);
                    // A null or empty id counts as failure; the exception leaves the request saved
                    // but without an OrchestrationId.
                    if (string.IsNullOrEmpty(orchestrationId))
                    {
                        throw new Exception($"Failed to create a JobRequest with FileRequestId ; {requestEntity.FileRequestId}");
                    }

                    requestEntity.OrchestrationId = orchestrationId;
                }

                // This second save stores the OrchestrationId, or saves a Completed or Failed entity
                // for the first time.
                await Dependencies.Database.SaveFileRequest(requestEntity, false);

                return (FileDownloadRequestDataDto)requestEntity;

            }
            catch (Exception e)
            {

                // The message is written to the console and the exception is rethrown with its
                // stack intact, so callers still see the failure.
                Console.WriteLine(e.Message);
                throw;
            }
        }

        public async Task CancelFileRequest(int requestId)
        {
            var request = await Dependencies.Database.GetFileRequest(requestId);

            // Only a queued or running request that has a job is cancelled; any other request is
            // left unchanged and no error is raised.
            if (!string.IsNullOrEmpty(request.OrchestrationId) && (request.Status == FileDownloadStatus.InQueue || request.Status == FileDownloadStatus.InProcess))
            {
                // The job is cancelled before the status is changed, so if CancelJob throws
                // nothing is saved.
                await Dependencies.JobSystem.CancelJob(request.OrchestrationId);
                request.Status = FileDownloadStatus.Cancelled;
                request.ErrorMessage = "Cancelled by user";
                request.ChildRequests.ForEach(childRequest =>
                {
                    childRequest.Status = FileDownloadStatus.Cancelled;
                    childRequest.ErrorMessage = "Cancelled by user";
                });

                await Dependencies.Database.SaveFileRequest(request, false);

            }
        }



        /// <summary>
        /// Loads the request and lets the provider for its type list the sub-task ids.
        /// </summary>
        public async Task<List<int>> GetSubTasksAsync(int requestId)
        {
            var request = await Dependencies.Database.GetFileRequest(requestId);

            return await ProviderManager.GetProvider(request.RequestType).GetSubTasksAsync(request);
        }



        public async Task<ProcessRequestsResult> ProcessRequestAsync(int requestId)
        {

            var request = await Dependencies.Database.GetFileRequest(requestId);

            // A completed request is not processed again; the caller gets CompletedFileCreated
            // even if the file came from an existing file.
            if (request.Status == FileDownloadStatus.Completed)
            {
                return new ProcessRequestsResult(ProcessRequestResultOutcome.CompletedFileCreated);

            }

            // A child whose parent was cancelled is marked Cancelled and stops here, which is how
            // cancelling a parent reaches children that are picked up later.
            if (request.ParentFileRequestId != null)
            {
                var parentRequest = await this.Dependencies.Database.GetFileRequest((int)request.ParentFileRequestId);
                if (parentRequest.Status == FileDownloadStatus.Cancelled)
                {
                    request.Status = FileDownloadStatus.Cancelled;
                    await Dependencies.Database.SaveFileRequest(request, false);
                    return new ProcessRequestsResult(ProcessRequestResultOutcome.RequestNotRequiredOrCancelled);
                }
            }



            // InProcess is saved inside the try, so a failing save is caught and turns the request
            // Failed.
            request.Status = FileDownloadStatus.InProcess;

            try
            {
                await Dependencies.Database.SaveFileRequest(request, false);



                var result = await ProviderManager.GetProvider(request.RequestType).ProcessRequestAsync(request);


                switch (result.resultOutcome)
                {
                    case ProcessRequestResultOutcome.CompletedFileCreated:

                        // Both file outcomes need the provider to have set File; without it the
                        // throw goes to the catch and the request ends Failed.
                        if (request.File == null) throw new Exception("File not set - But Status Indicates a file should have been created ");

                        request.Name = request.File.FileName;

                        request.Status = FileDownloadStatus.Completed;
                        request.FromExistingFile = false;

                        await Dependencies.Database.SaveFileRequest(request, false);

                        break;
                    case ProcessRequestResultOutcome.CompletedFromExistingFile:

                        if (request.File == null) throw new Exception("File   not set - But STatus Indicates a file should have been created ");

                        request.FromExistingFile = true;
                        request.Status = FileDownloadStatus.Completed;
                        request.Name = request.File.FileName;
                        await Dependencies.Database.SaveFileRequest(request, false);

                        break;


                    // The request completes with no file of its own, so FileId is cleared.
                    case ProcessRequestResultOutcome.CompletedChildFilesOnly:

                        request.FileId = null;
                        request.Status = FileDownloadStatus.Completed;
                        await Dependencies.Database.SaveFileRequest(request, false);
                        break;



                    // Retry and AdditionalWorkRequired both put the request back to InQueue. Retry
                    // also keeps the error text, for example "Retry due to error: Failed to
                    // process request." when the provider gave none.
                    case ProcessRequestResultOutcome.Retry:
                        request.Status = FileDownloadStatus.InQueue;
                        request.ErrorMessage = "Retry due to error: " + (result.ErrorMessage ?? "Failed to process request.");

                        await Dependencies.Database.SaveFileRequest(request, false);
                        break;

                    case ProcessRequestResultOutcome.Failed:
                        request.Status = FileDownloadStatus.Failed;
                        request.ErrorMessage = result.ErrorMessage ?? "Failed to process request";
                        await Dependencies.Database.SaveFileRequest(request, false);
                        break;

                    case ProcessRequestResultOutcome.AdditionalWorkRequired:
                        //used when the request requires more work to be done like splitting up the work into smaller chunks or creating a child requests

                        request.Status = FileDownloadStatus.InQueue;
                        await Dependencies.Database.SaveFileRequest(request, false);
                        break;
                    case ProcessRequestResultOutcome.RequestNotRequiredOrCancelled:

                        // The request is deleted rather than saved, so the InProcess status set
                        // above is not kept.
                        await Dependencies.Database.DeleteFileRequest(request.FileRequestId);

                        break;

                    default:
                        request.Status = FileDownloadStatus.Failed;
                        request.ErrorMessage = $"Unknown result outcome {result.resultOutcome} ";
                        await Dependencies.Database.SaveFileRequest(request, false);
                        break;
                }

                // The provider's result is returned unchanged, so the caller sees the same outcome
                // that set the status.
                return result;
            }
            catch (Exception ee)
            {
                // Any exception, from the provider or from a save, ends as Failed with its message
                // and is returned as a Failed result instead of being thrown.
                request.Status = FileDownloadStatus.Failed;
                request.ErrorMessage = ee.Message;
                await Dependencies.Database.SaveFileRequest(request, false);

                return new ProcessRequestsResult(ProcessRequestResultOutcome.Failed)
                {
                    ErrorMessage = ee.Message,
                };
            }
        }




        public async Task<FileRequestStatusModel> GetFileStatus(int fileRequestId)
        {
            return await Dependencies.Database.GetFileStatus(fileRequestId);
        }

    }

    /// <summary>
    /// Carries a provider outcome to ProcessRequestAsync; NewState is not read by this class, and
    /// ErrorMessage feeds the Retry and Failed status messages.
    /// </summary>
    public record ProcessRequestsResult(ProcessRequestResultOutcome resultOutcome, object? NewState = null)
    {
        public string? ErrorMessage { get; init; }
    }
}
