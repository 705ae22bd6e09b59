/*
 * Gives the caller access to their own login record through the "api/me" endpoint, reading it with
 * GET and replacing it with PUT. No login id is held or placed in the path, so nothing on this
 * side picks which record is meant.
 */
using Common.Interfaces;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalMe : IMe
{
    private readonly IHttpClientService _httpClient;

    public PortalMe(IHttpClientService httpClient)
    {
        _httpClient = httpClient;
    }

    public INotification Notifications => throw new NotImplementedException();

    public IUser Users => throw new NotImplementedException();

    public IOrg Orgs => throw new NotImplementedException();

    public IAudit Audits => throw new NotImplementedException();

    public async Task<LoginDataDto> MyDataAsync()
    {
        return await _httpClient.GetAsync<LoginDataDto>("api/me");
    }

    public async Task<LoginDataDto> UpdateMeAsync(LoginUpdateDto item)
    {
        return await _httpClient.PutAsync<LoginUpdateDto, LoginDataDto>(
            "api/me", item);
    }
}
