/*
 * Exposes an account's documents over HTTP: uploads are read fully into memory and handed on as
 * byte arrays, and downloads either export the list or bundle chosen documents into one zip.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// An account's documents (Portal.Client.Service's PortalAccountDocumentService: list, upload, the chosen documents'
/// files as one zip), under the documents tab's resource: api/org/{org}/Account/{account}/documents.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/Account/{account}/documents")]
public class AccountDocumentController : PortalControllerBase
{
    private const string Document = "/org/document";

    /// <summary>
    /// A fresh portal per call for the document resource, with the route's account indexed before
    /// Documents is reached.
    /// </summary>
    private IAccountDocument Documents(string org, string account, Permission permission) =>
        Portal.Create((Document, permission)).Org[org].Account[account].Documents;

    [HttpGet]
    public Task<QueryResult<AccountDocumentDataDto>> List(string org, string account, [FromQuery] AccountDocumentQueryDto query) =>
        Documents(org, account, Permission.Read).ListAsync(query);

    [HttpPost]
    public async Task<AccountDocumentDataDto> Create(string org, string account, [FromForm] AccountDocumentCreateDto item,
        [FromForm] List<IFormFile> files)
    {
        // Each uploaded file is copied whole into a byte array, so all the request's files are
        // held in memory at once; an empty files list passes an empty array.
        var formFiles = new List<Model.FormFile>();
        foreach (var file in files)
        {
            using var bytes = new MemoryStream();
            await file.CopyToAsync(bytes);
            formFiles.Add(new Model.FormFile { Bytes = bytes.ToArray(), FileName = file.FileName, ContentType = file.ContentType, SizeBytes = file.Length });
        }
        // Uploading asks for Write, where other controllers ask for Create.
        return await Documents(org, account, Permission.Write).CreateAsync(item, formFiles.ToArray());
    }

    /// <summary>With ids: the files of those documents as one zip; without: the document list as a file.</summary>
    [HttpGet("download")]
    public async Task<IActionResult> Download(string org, string account, string? ids, [FromQuery] AccountDocumentQueryDto query, string? format)
    {
        var documents = Documents(org, account, Permission.Read);
        if (ids is null) return Ok(await documents.DownLoadAsync(query, format));
        // ids is comma-separated: "3,7,,9" gives [3, 7, 9] because empty entries are dropped, an
        // empty string gives no ids, and a non-numeric entry makes int.Parse throw.
        var idArr = ids.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
        return File(await documents.DownloadDocumentFilesAsync(idArr), "application/zip", $"{account}-documents.zip");
    }
}
