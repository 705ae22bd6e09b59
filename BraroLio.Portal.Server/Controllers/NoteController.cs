/*
 * Routes an org's notes to the portal service, with each action passing resource "/org/note" and
 * its own permission. Create is needed to add, Read to list, export, describe or read, Update to
 * change and Delete to remove.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// An org's notes (Portal.Client.Service's PortalNoteService and NoteInstance; PortalNoteInstance asks the same routes):
/// api/org/{org}/note/...
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/note")]
public class NoteController : PortalControllerBase
{
    private INote Notes(string org, Permission permission) => Portal.Create(("/org/note", permission)).Org[org].Note;

    [HttpPost]
    public Task<NoteDataDto> Create(string org, NoteCreateDto item) => Notes(org, Permission.Create).CreateAsync(item);

    [HttpGet]
    public Task<QueryResult<NoteItemDto>> List(string org, [FromQuery] NoteQueryDto query) => Notes(org, Permission.Read).ListAsync(query);

    [HttpGet("download")]
    public Task<PortalFileDataDto> Download(string org, [FromQuery] NoteQueryDto query, string? format) =>
        Notes(org, Permission.Read).DownLoadAsync(query, format);

    [HttpGet("info")]
    [AllowAnonymous]
    public MetaData Info(string org) => Notes(org, Permission.Read).Info();

    /// <summary>
    /// Note ids are integers, so the :int constraint keeps download and info from matching here,
    /// and a non-numeric id gets no route.
    /// </summary>
    [HttpGet("{noteId:int}")]
    public Task<NoteDataDto> Get(string org, int noteId) => Notes(org, Permission.Read)[noteId].DataAsync();

    /// <summary>
    /// Changing a note needs Update rather than the Write that the group and login routes use.
    /// </summary>
    [HttpPut("{noteId:int}")]
    public Task<NoteDataDto> Update(string org, int noteId, NoteUpdateDto item) => Notes(org, Permission.Update)[noteId].UpdateAsync(item);

    [HttpDelete("{noteId:int}")]
    public Task Delete(string org, int noteId) => Notes(org, Permission.Delete)[noteId].DeleteAsync();
}
