/*
 * Wraps one login, fixed by the id given at construction, as a client over the core login API.
 * Each async member builds a URL from that id, hands it to the shared HTTP client service and
 * returns the LoginDataDto it gets back. Activation and deactivation use POST, reading uses GET,
 * and updating uses PUT with a LoginUpdateDto body.
 */
using Common.Exceptions;
using Common.Interface;
using Common.Interfaces;
using FluentValidation;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalLoginInstanceService : ILoginInstance
{
    private readonly IHttpClientService _httpClient;
    /// <summary>
    /// The id is inserted into every request path exactly as given, and the constructor accepts any
    /// int value.
    /// </summary>
    private readonly int _loginId;
    
    public PortalLoginInstanceService(IHttpClientService httpClient, int loginId)
    {
        _httpClient = httpClient;
        _loginId = loginId;
    }

    public async Task<LoginDataDto> ActivateAsync()
    {
        return await _httpClient.PostAsync<LoginDataDto>($"api/core/Login/{_loginId}/Activate");
    }

    public async Task<LoginDataDto> DataAsync()
    {
        return await _httpClient.GetAsync<LoginDataDto>($"api/core/login/{_loginId}");
    }

    public async Task<LoginDataDto> DeActivateAsync()
    {
        return await _httpClient.PostAsync<LoginDataDto>($"api/core/Login/{_loginId}/Deactivate");
    }

    public INotification Notifications => throw new NotImplementedException();

    public IUser Users => throw new NotImplementedException();

    public IOrg Orgs => throw new NotImplementedException();

    public IAudit Audits => throw new NotImplementedException();

    public async Task<LoginDataDto> UpdateAsync(LoginUpdateDto item)
    {
        // The update DTO is sent as the PUT payload, and the reply is read back as the login's
        // current LoginDataDto.
        return await _httpClient.PutAsync<LoginUpdateDto, LoginDataDto>($"api/core/login/{_loginId}", item);
    }

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }
}
