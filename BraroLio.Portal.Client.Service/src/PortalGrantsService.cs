/*
 * Organisation-scoped grant collection. Its integer indexer returns a per-grant handle, and the
 * bulk methods create or delete many grants in one request each.
 */
using Common.Interfaces;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalGrantsService : ClientEntityService<GrantDataDto, GrantUpdateDto, GrantUpdateDtoValidator, GrantUpdateDto, GrantUpdateDtoValidator, GrantQueryDto, GrantQueryRequestValidator, GrantItemDto>, IGrant
{
    private readonly IHttpClientService _portalHttpClient;

    public override string EntityName => "Grant";

    public PortalGrantsService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
    {
        _portalHttpClient = httpClient;
    }

    public IGrantInstance this[string name] => new PortalGrantInstanceService(_portalHttpClient, _orgCode, name);


    /// <summary>
    /// Zero or negative ids throw from the handle's constructor at indexer access, before any
    /// request.
    /// </summary>
    public IGrantInstance this[int id] => new PortalGrantInstanceService(_portalHttpClient, _orgCode, id);


    public async Task CreateBulkAsync(List<GrantUpdateDto> items)
    {
       // Posts the whole list in one request to "api/org/org1/grant/bulk" for org "org1".
       await _httpClient.PostAsync($"api/org/{_orgCode}/grant/bulk", items);
    }

    public async Task DeleteBulkAsync(List<int> items)
    {
        // Passes the list of grant ids along with one DELETE call to the same bulk path used for
        // creation.
        await _httpClient.DeleteAsync($"api/org/{_orgCode}/grant/bulk", items);
    }

}
