/*
 * Sends distributor requests for one organisation to the portal web API. The list client adds
 * nothing beyond the shared entity operations and its validators, while each instance client built
 * by an indexer can also ask the server to create dispute files.
 */
using Common.Interfaces;
using FluentValidation;
using Microsoft.Extensions.Logging;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Interfaces;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// Distributors: "api/org/{orgCode}/taldaza/distributor".
/// </summary>
public class TaldazaDistributorClient(IHttpClientService httpClient, string orgCode)
    : TaldazaClientEntityService<IDistributorInstance, DistributorDataDto, DistributorCreateDto, DistributorQueryDto,
        DistributorItemDto>(httpClient, orgCode), IDistributor
{
    public override string EntityName => "distributor";

    protected override IValidator<DistributorCreateDto> CreateValidator => new DistributorCreateDtoValidator();
    protected override IValidator<DistributorQueryDto> QueryValidator => new DistributorQueryRequestValidator();
    protected override IValidator<DistributorQueryDto> DownloadValidator => new DistributorDownLoadQueryValidator();

    /// <summary>
    /// Each read makes a new instance client bound to this client's HTTP client and org code.
    /// </summary>
    public override IDistributorInstance this[string name] => new TaldazaDistributorInstanceClient(HttpClient, OrgCode, name);
    public override IDistributorInstance this[int id] => new TaldazaDistributorInstanceClient(HttpClient, OrgCode, id);
}

public class TaldazaDistributorInstanceClient : TaldazaClientEntityInstanceService<DistributorDataDto, DistributorUpdateDto>,
    IDistributorInstance
{
    public TaldazaDistributorInstanceClient(IHttpClientService httpClient, string orgCode, int id) : base(httpClient, orgCode, id) { }
    public TaldazaDistributorInstanceClient(IHttpClientService httpClient, string orgCode, string name) : base(httpClient, orgCode, name) { }

    public override string EntityName => "distributor";
    protected override IValidator<DistributorUpdateDto> UpdateValidator => new DistributorUpdateDtoValidator();

    /// <summary>
    /// The server builds the files and logs there; the logger is not sent.
    /// </summary>
    public async Task<bool> CreateDisputeFiles(DateTime date, ILogger logger, int maxCount = 100000)
    {
        // The date goes out in round-trip "o" form, which holds colons and can hold a '+' offset;
        // escaping keeps them from being misread in the query string. maxCount is sent unchanged,
        // 100000 when not given.
        return await HttpClient.PostAsync<bool>(
            $"{Api}/disputefiles?date={Uri.EscapeDataString(date.ToString("o"))}&maxCount={maxCount}");
    }
}
