/*
 * Posts exception requests for one organisation to the portal web API, building the route from the
 * org code itself rather than from an entity base class.
 */
using Common.Interfaces;
using BraroLio.Exceptions.Models.Dto;
using BraroLio.Taldaza.SharedModel.Interfaces;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// Taldaza exceptions: "api/org/{orgCode}/taldaza/exception".
/// </summary>
public class TaldazaExceptionsClient(IHttpClientService httpClient, string orgCode) : ITaldazaExceptions
{
    public string Api => $"api/org/{orgCode}/taldaza/exception";

    public async Task GenerateExceptionNotifications()
    {
        // Posts with no body.
        await httpClient.PostAsync(Api + "/notifications");
    }

    public async Task<ExceptionDataDto> CreateAsync(ExceptionCreateDto item)
    {
        return await httpClient.PostAsync<ExceptionCreateDto, ExceptionDataDto>(Api, item);
    }
}
