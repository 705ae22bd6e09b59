/*
 * Lists, creates, reads, updates, deletes and downloads an org's statements through the Statement
 * service, with an info action open to anonymous callers. Unlike most controllers here, Statements
 * calls Portal.Create with no resource or permission, so every action, whatever its verb, gets the
 * same service.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Statements of an org (Portal.Client.Service's PortalStatementService and PortalStatementInstanceService):
/// api/org/{org}/statement... Portal.Service limits the statements to the caller's accounts itself.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/Statement")]
public class StatementController : PortalControllerBase
{
    private IStatement Statements(string org) => Portal.Create().Org[org].Statement;

    [HttpGet]
    public Task<QueryResult<StatementItemDto>> List(string org, [FromQuery] StatementQueryDto query) => Statements(org).ListAsync(query);

    [HttpPost]
    public Task<StatementDataDto> Create(string org, StatementUpdateDto item) => Statements(org).CreateAsync(item);

    [HttpGet("download")]
    public Task<PortalFileDataDto> DownLoad(string org, [FromQuery] StatementQueryDto query, string? format) =>
        Statements(org).DownLoadAsync(query, format);

    /// <summary>
    /// The literal download and info segments outrank {statement}, so statements named that way
    /// cannot be read through Get. This action also skips the class's Authorize.
    /// </summary>
    [HttpGet("info")]
    [AllowAnonymous]
    public MetaData Info(string org) => Statements(org).Info();

    [HttpGet("{statement}")]
    public Task<StatementDataDto> Get(string org, string statement) => Statements(org)[statement].DataAsync();

    [HttpPut("{statement}")]
    public Task<StatementDataDto> Update(string org, string statement, StatementUpdateDto item) =>
        Statements(org)[statement].UpdateAsync(item);

    [HttpDelete("{statement}")]
    public Task Delete(string org, string statement) => Statements(org)[statement].DeleteAsync();

    /// <summary>
    /// This awaits the statement's stream and wraps it in a FileStreamResult marked
    /// application/pdf. ASP.NET Core writes the stream to the response and then disposes it.
    /// </summary>
    [HttpGet("{statement}/download")]
    public async Task<FileStreamResult> Download(string org, string statement) =>
        File(await Statements(org)[statement].DownloadAsync(), "application/pdf");
}
