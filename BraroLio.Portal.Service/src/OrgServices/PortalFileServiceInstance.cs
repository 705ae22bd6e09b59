/*
 * Resolves a stored portal file by numeric ID or by download token, then deletes it or opens its
 * content as a stream. Delete and download both check permissions first and match the record on
 * the current organisation as well as the ID, so a file owned by another organisation is reported
 * as not found.
 */
using Microsoft.EntityFrameworkCore;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices;

/// <summary>
/// Handle on one stored portal file, fixed to a file ID at construction; the record is looked up
/// again on each call, so a file removed in between gives AlsalioNotFoundException.
/// </summary>
class PortalFileServiceInstance : IPortalFileInstance
{
	/// <summary>
	/// File ID compared with FileId on every lookup; it is set once and never changes.
	/// </summary>
	private readonly int _id;
	private readonly InternalContext _internalContext;

	internal PortalFileServiceInstance(int id, InternalContext internalContext)
	{
		_id = id;
		_internalContext = internalContext;
	}

	/// <summary>
	/// The token is turned into a file ID right away, so an unknown token throws here rather than
	/// on a later call. This lookup does not filter by organisation; that check happens later in
	/// DeleteAsync and DownLoadAsync.
	/// </summary>
	internal PortalFileServiceInstance(string token, InternalContext internalContext)
	{
		var fileId = internalContext.CoreRepo.PortalFiles.Items.FirstOrDefault(n => n.DownloadToken == token)?.FileId ?? throw new AlsalioNotFoundException("File not found");
		_id = fileId;
		_internalContext = internalContext;
	}

	public async Task DeleteAsync()
	{
		_internalContext.ValidatePermissions();
		// Tracked query, unlike the download's, because the entity is passed to Delete and removed
		// by the save below.
		var portalFile = await _internalContext.CoreRepo.PortalFiles.Items.FirstOrDefaultAsync(n => n.FileId == _id && n.OrgId == _internalContext.EntityOrg.OrgId);
		if (portalFile == null) throw new AlsalioNotFoundException("File not found");
		_internalContext.CoreRepo.PortalFiles.Delete(portalFile);
		await _internalContext.CoreRepo.SaveChangesAsync();
	}

	public async Task<(string name, Stream stream)> DownLoadAsync()
	{
		_internalContext.ValidatePermissions();
		// AsNoTracking because the record is only read.
		var portalFile = await _internalContext.CoreRepo.PortalFiles.Items.AsNoTracking().FirstOrDefaultAsync(n => n.FileId == _id && n.OrgId == _internalContext.EntityOrg.OrgId);
		if (portalFile == null) throw new AlsalioNotFoundException("File not found");
		var stream = await _internalContext.Storage.ReadStream(portalFile, false);
		// A null file name becomes an empty string, so callers always get a non-null name.
		return (portalFile.FileName ?? string.Empty, stream);
	}

	public Task<PortalFileDataDto> DataAsync() => throw new NotImplementedException();

	public Task<PortalFileDataDto> UpdateAsync(PortalFileUpdateDto item) => throw new NotImplementedException();

	/// <summary>
	/// The file's content, as DownLoadAsync reads it.
	/// </summary>
	public async Task<Stream> DownloadFileRequest() => (await DownLoadAsync()).stream;

	/// <summary>
	/// A separate instance is built for the token, so the permission and organisation checks apply
	/// to the token's file and this instance's own ID is ignored.
	/// </summary>
	public Task<Stream> DownloadFileRequest(string downloadToken) => new PortalFileServiceInstance(downloadToken, _internalContext).DownloadFileRequest();
}
