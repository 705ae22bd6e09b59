/*
 * Org-level contract nomination service that lists nominations, updates their status and hands out
 * per-nomination instance objects keyed by nomination number.
 */
using Common.Interfaces;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service;

public class PortalContractNominationService: ClientEntityService<ContractNominationDataDto, ContractNominationCreateDto, ContractNominationCreateDtoValidator, ContractNominationUpdateDto, ContractNominationUpdateDtoValidator, ContractNominationQueryDto, ContractNominationQueryDtoValidator, ContractNominationItemDto>, IContractNomination 
{
    public PortalContractNominationService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
    {
    }
    public override string EntityName => "ContractNomination";
    /// <summary>
    /// The string is used as the nomination number, and a new instance object is built on each
    /// access.
    /// </summary>
    public new IContractNominationInstance this[string name] => new PortalContractNominationInstanceService(_httpClient, _orgCode, name);

    public IContractNominationInstance this[int id] => throw new NotImplementedException();

    public override async Task<QueryResult<ContractNominationItemDto>> ListAsync(ContractNominationQueryDto queryRequest)
    {
        var urlQueryString = queryRequest?.ReadQueryRequest()?.ToQueryString();
        // A null query object gives no query string, so the unfiltered list route is requested.
        var url = $"/api/org/{_orgCode}/ContractNomination{urlQueryString}";
        return await _httpClient.GetAsync<QueryResult<ContractNominationItemDto>>(url);
    }

    public async Task UpdateNominationStatusAsync(UpdateNominationStatusDto updateNominationStatusDto)
    {
        // EntityName makes this "api/org/{org}/ContractNomination/update-status"; the DTO is sent
        // by PUT and no response body is read.
        var url = $"api/org/{_orgCode}/{EntityName}/update-status";
        await _httpClient.PutAsync(url, updateNominationStatusDto);
    }
}
