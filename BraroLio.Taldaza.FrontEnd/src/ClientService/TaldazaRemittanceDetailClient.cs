/*
 * Sends remittance detail requests for one organisation to the portal web API. The list client
 * adds bulk creation, saving a remittance file and asking the server to generate remittance files
 * for a distributor, and instance clients handle single details with an update validator.
 */
using Common.Interfaces;
using FluentValidation;
using Microsoft.Extensions.Logging;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Interfaces;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// Remittance details: "api/org/{orgCode}/taldaza/remittancedetail".
/// </summary>
public class TaldazaRemittanceDetailClient(IHttpClientService httpClient, string orgCode)
    : TaldazaClientEntityService<IRemittanceDetailInstance, RemittanceDetailDataDto, RemittanceDetailCreateDto,
        RemittanceDetailQueryDto, RemittanceDetailItemDto>(httpClient, orgCode), IRemittanceDetail
{
    public override string EntityName => "remittancedetail";

    /// <summary>
    /// The only validator this list client overrides; a new one is built on each read.
    /// </summary>
    protected override IValidator<RemittanceDetailQueryDto> QueryValidator => new RemittanceDetailQueryRequestValidator();

    /// <summary>
    /// Each indexer read builds a new instance client with this client's HTTP client and org code.
    /// </summary>
    public override IRemittanceDetailInstance this[string name] => new TaldazaRemittanceDetailInstanceClient(HttpClient, OrgCode, name);
    public override IRemittanceDetailInstance this[int id] => new TaldazaRemittanceDetailInstanceClient(HttpClient, OrgCode, id);

    public async Task<bool> CreateBulkAsync(RemittanceDetailBulkCreateDto item)
    {
        // Validation is awaited before the POST, so the bulk request goes out only if it returns
        // normally; the server's bool is returned.
        await ValidationHelper.ValidateDto(item, new RemittanceDetailBulkCreateDtoValidator());
        return await HttpClient.PostAsync<RemittanceDetailBulkCreateDto, bool>(Api + "/bulk", item);
    }

    public async Task<bool> SaveRemittanceFile(SaveRemittanceFileDto item)
    {
        // Posted with no client-side check, unlike CreateBulkAsync.
        return await HttpClient.PostAsync<SaveRemittanceFileDto, bool>(Api + "/file", item);
    }

    /// <summary>
    /// The server writes the files and logs there; the logger is not sent.
    /// </summary>
    public async Task<bool> GenerateRemittanceFiles(int distributorId, ILogger logger, int maxRecords = 10000)
    {
        // The distributor id is an int placed in the path, so it needs no escaping; maxRecords
        // defaults to 10000.
        return await HttpClient.PostAsync<bool>($"{Api}/files/{distributorId}?maxRecords={maxRecords}");
    }
}

public class TaldazaRemittanceDetailInstanceClient
    : TaldazaClientEntityInstanceService<RemittanceDetailDataDto, RemittanceDetailUpdateDto>, IRemittanceDetailInstance
{
    public TaldazaRemittanceDetailInstanceClient(IHttpClientService httpClient, string orgCode, int id) : base(httpClient, orgCode, id) { }
    public TaldazaRemittanceDetailInstanceClient(IHttpClientService httpClient, string orgCode, string name) : base(httpClient, orgCode, name) { }

    public override string EntityName => "remittancedetail";
    protected override IValidator<RemittanceDetailUpdateDto> UpdateValidator => new RemittanceDetailUpdateDtoValidator();
}
