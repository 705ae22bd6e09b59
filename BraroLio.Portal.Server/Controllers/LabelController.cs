using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// An org's labels of one entity type (Portal.Client.Service's PortalLabelService and PortalLabelInstance):
/// api/org/{org}/label/{type}/...
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/label/{type}")]
public class LabelController : PortalControllerBase
{
    private ILabel Labels(string org, string type, Permission permission) => Portal.Create(("/org/label", permission)).Org[org].Label[type];

    // The client names a label by its id or by its name.
    private ILabelInstance Label(string org, string type, string name, Permission permission) =>
        int.TryParse(name, out var id) ? Labels(org, type, permission)[id] : Labels(org, type, permission)[name];

    [HttpPost]
    public Task<LabelDataDto> Create(string org, string type, LabelCreateDto item) => Labels(org, type, Permission.Create).CreateAsync(item);

    // The caller's own labels (Portal.Service lists no one else's), as the accounts, sites and usage pages ask them of
    // whoever opens them; the label resource guards the changes and the labels screens.
    [HttpGet]
    public Task<QueryResult<LabelItemDto>> List(string org, string type, [FromQuery] LabelQueryDto query) =>
        Portal.Create().Org[org].Label[type].ListAsync(query);

    [HttpGet("download")]
    public Task<PortalFileDataDto> Download(string org, string type, [FromQuery] LabelQueryDto query, string? format) =>
        Labels(org, type, Permission.Read).DownLoadAsync(query, format);

    [HttpGet("info")]
    [AllowAnonymous]
    public MetaData Info(string org, string type) => Labels(org, type, Permission.Read).Info();

    [HttpGet("{name}")]
    public Task<LabelDataDto> Get(string org, string type, string name) => Label(org, type, name, Permission.Read).DataAsync();

    [HttpPut("{name}")]
    public Task<LabelDataDto> Update(string org, string type, string name, LabelUpdateDto item) =>
        Label(org, type, name, Permission.Update).UpdateAsync(item);

    [HttpDelete("{name}")]
    public Task Delete(string org, string type, string name) => Label(org, type, name, Permission.Delete).DeleteAsync();

    [HttpPost("{name}/AddItems")]
    public Task AddItems(string org, string type, string name, string[] keys) =>
        Label(org, type, name, Permission.Update).AddLabelToEntities(keys);

    [HttpPost("{name}/RemoveItems")]
    public Task RemoveItems(string org, string type, string name, string[] keys) =>
        Label(org, type, name, Permission.Update).RemoveLabelFromEntities(keys);
}
