/*
 * Represents one file request by its id and exposes its status, cancellation and download. The id
 * is given directly or found from a download token in the stored downloads. Status and
 * cancellation go to the master service by id. A download checks permissions, loads the request's
 * account path and stored file, and streams that file from storage.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.OrgServices.Base;

namespace BraroLio.Portal.Service.OrgServices.Accounts
{
    public class FileDownloadRequestInstance : AccountCustomerBaseService, IFileDownloadRequestInstance
    {
        private readonly int _fileRequestId;

        internal FileDownloadRequestInstance(int fileRequestId, InternalContext internalContext) : base(internalContext)
        {
            _fileRequestId = fileRequestId;
        }

        /// <summary>
        /// Resolves the token to its request id once, when the instance is built; an unknown token
        /// throws not-found, so the instance never holds an unmatched id.
        /// </summary>
        internal FileDownloadRequestInstance(string downloadToken, InternalContext internalContext) : base(internalContext)
        {
            var file = internalContext.CoreRepo.FileRequestDownloads.Items.AsNoTracking()
                .FirstOrDefault(n => n.File.DownloadToken == downloadToken);
            if (file is null)
            {
                throw new Common.Exceptions.AlsalioNotFoundException("File request not found");
            }

            _fileRequestId = file.FileRequestId;
        }

        public async Task<Model.Models.FileRequests.FileRequestStatusModel> GetStatusAsync()
        {
            return await _internalContext.MasterService.GetFileStatus(_fileRequestId);
        }
        public async Task DeleteAsync()
        {
            await _internalContext.MasterService.CancelFileRequest(_fileRequestId);
        }

        public async Task<(string, Stream)> DownloadAsync()
        {
            // The general permission check runs before any lookup; the account-level check follows
            // once the path is known.
            _internalContext.ValidatePermissions();
            // Takes the first download row for this request and keeps only its account path and
            // stored file.
            var fileReq =await _internalContext.CoreRepo.FileRequestDownloads.Items
                .Where(n => n.FileRequestId == _fileRequestId)
                .Include(n=>n.File)
                .Select(n => new {n.Account.Path, PortalFile = n.File})
                .FirstOrDefaultAsync();
            if (fileReq is null)
            {
                throw new Common.Exceptions.AlsalioNotFoundException("File request not found");
            }

            if (fileReq.PortalFile is null)// file is not ready yet.
            {
                throw new global::Common.Exceptions.AlsalioArgumentException("File is not completed");
            }
            
            // A request for no account (the finance screens' documents) has no account to check.
            if (fileReq.Path is not null)
                IsUserAbleToViewAccount(fileReq.Path);
            
            var fileStream = await _internalContext.Storage.ReadStream(fileReq.PortalFile, true);
            // A null file name is returned as an empty string, paired with the open stream.
            return (fileReq.PortalFile.FileName ?? string.Empty, fileStream);
        }
    }
}
