/*
 * Handle for one grant in an organisation, addressed by numeric id. UpdateAsync sends the changes
 * with PUT and DeleteAsync sends DELETE, both to the URL from InstanceUrl.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalGrantInstanceService : IGrantInstance
{
    private readonly string _orgCode;
    private int? _grantId;
    private IHttpClientService? _httpClient;

    public PortalGrantInstanceService(IHttpClientService httpClient, string orgCode, int id)
    {
        _orgCode = orgCode;
        _httpClient = httpClient;
        // Ids of zero or below throw here, so every instance built by this constructor has
        // _grantId set.
        _grantId = id <= 0 ? throw new AlsalioInvalidReferenceException($"Invalid group id : {id}") : id;
    }

    public PortalGrantInstanceService(IHttpClientService httpClient, string orgCode, string id)
    {
        throw new NotImplementedException();
    }

    #region Implementation of IGrantInstance

    public IGroupInstance Group => throw new NotImplementedException();

    public IResourceInstance Resource => throw new NotImplementedException();

    public Task<GrantDataDto> DataAsync()
    {
        throw new NotImplementedException();
    }

    public async Task DeleteAsync()
    {
        await _httpClient!.DeleteAsync(InstanceUrl(_grantId));
    }

    public async Task<GrantDataDto> UpdateAsync(GrantUpdateDto item)
    {
        return await _httpClient!.PutAsync<GrantUpdateDto, GrantDataDto>(InstanceUrl(_grantId), item);
    }

    /// <summary>
    /// The URL comes from the _grantId and _orgCode fields, so org "org1" with grant 3 gives
    /// "api/org/org1/grant/3". A null _grantId throws instead of building a URL.
    /// </summary>
    private string InstanceUrl(int? id, string? name = null)
    {
        var grantId = _grantId?.ToString() ??
                      throw new AlsalioInvalidReferenceException("Invalid group reference");
        return $"api/org/{_orgCode}/grant/{grantId}";
    }

    #endregion
}
