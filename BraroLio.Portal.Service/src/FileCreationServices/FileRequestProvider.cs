/*
 * Serves as the base class for file-download request providers, one per request type. Init must
 * attach the shared MasterService before any call that reads Parent. ValidateAsync is a template
 * method: it builds a result through the subclass's InitResult, then lets the subclass's
 * ValidateInternalAsync fill in or reject it. The remaining abstract members cover time estimates,
 * sub-task lists and processing.
 */
using System.IO.Compression;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Portal.Service.FileCreationServices
{
    public abstract class FileRequestProvider
    {

        private MasterService? _parent;
        protected MasterService Parent
        {
            // Throws if Init has not been called, so a provider used before Init fails here and
            // not with a null reference later.
            get { return _parent ?? throw new InvalidOperationException("Parent not set"); }
        }

        public void Init(MasterService parent)
        {
            _parent = parent;
        }
        public async Task<FileRequestDownload> ValidateAsync<T>(FileDownloadRequestCreateExtendedDto<T> request)
                                                        where T : FileDownloadRequestBase
        {
            // This call is outside the try, so an exception from InitResult reaches the caller.
            FileRequestDownload result = InitResult(request);

            try
            {
                await ValidateInternalAsync(request, result);
            }
            catch (Exception ex)
            {
                // Validation errors are returned rather than thrown, so callers must check Status
                // for Failed and read ErrorMessage.
                result.Status = FileDownloadStatus.Failed;
                result.ErrorMessage = ex.Message;
            }
            return result;
        }

        protected abstract Task ValidateInternalAsync<T>(FileDownloadRequestCreateExtendedDto<T> request,
                                FileRequestDownload result)
                                where T : FileDownloadRequestBase;

        internal abstract Task<int> GetEstimatedTime(FileRequestDownload request);
        internal abstract Task<List<int>> GetSubTasksAsync(FileRequestDownload request);
        internal abstract Task<ProcessRequestsResult> ProcessRequestAsync(FileRequestDownload request);

        protected abstract FileRequestDownload InitResult<T>(FileDownloadRequestCreateExtendedDto<T> request) where T : FileDownloadRequestBase;
    }
}
