/*
 * Acts on one contract nomination, named by the org code and nomination number given at
 * construction. Each method sends one request to a route under
 * api/org/{org}/ContractNomination/{number}, and most return the ContractNominationDataDto that
 * comes back. Offer operations differ only by verb and path. POST NominationOffer creates offers
 * and PUT NominationOffer updates the list. PUT NominationOfferItem updates one item, PUT
 * AcceptNominationOffer accepts offers and DELETE NominationOffer/{id} removes one.
 */
using Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service;

public class PortalContractNominationInstanceService : IContractNominationInstance
{
    private IHttpClientService _httpClient;
    private string _orgCode;
    /// <summary>
    /// Used unescaped as a path segment in every route of this class.
    /// </summary>
    private string _nominationNumber;
    public PortalContractNominationInstanceService(IHttpClientService httpClient, string orgCode, string nominationNumber)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
        _nominationNumber = nominationNumber;
    }

    public async Task<ContractNominationDataDto> AssignTraderAsync(AssignTraderRequestDto dto)
    {
        // Assigning a trader is a PUT to the assign-trader sub-route with the request DTO as the
        // body.
        return await _httpClient.PutAsync<AssignTraderRequestDto, ContractNominationDataDto>($"api/org/{_orgCode}/ContractNomination/{_nominationNumber}/assign-trader", dto);
    }

    public async Task<ContractNominationDataDto> DataAsync()
    {
        return await _httpClient.GetAsync<ContractNominationDataDto>($"api/org/{_orgCode}/ContractNomination/{_nominationNumber}");
    }

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }

    public async Task<ContractNominationDataDto> CreateNominationOfferAsync(List<NominationOfferItemDto> offerItems)
    {
        // The whole list is sent as one JSON array in a single request.
        return await _httpClient.PostAsync< List<NominationOfferItemDto>, ContractNominationDataDto>($"api/org/{_orgCode}/ContractNomination/{_nominationNumber}/NominationOffer", offerItems);
    }

    public async Task<ContractNominationDataDto> UpdateNominationOfferItemAsync(NominationOfferItemDto item)
    {
        // This route sends a single item to NominationOfferItem, while UpdateNominationOfferAsync
        // sends a whole list to NominationOffer.
        return await _httpClient.PutAsync<NominationOfferItemDto, ContractNominationDataDto>($"api/org/{_orgCode}/ContractNomination/{_nominationNumber}/NominationOfferItem", item);
    }

    public async Task<bool> DeleteNominationOfferAsync(int id)
    {
        // The id selects one offer under this nomination, and the response is read as a bool
        // rather than as nomination data.
        return await _httpClient.DeleteAsync<bool>($"api/org/{_orgCode}/ContractNomination/{_nominationNumber}/NominationOffer/{id}");
    }

    public async Task<ContractNominationDataDto> AcceptNominationOfferAsync(List<NominationOfferItemDto> offerItems)
    {
        // It shares its verb and body type with UpdateNominationOfferAsync and differs only in
        // path.
        return await _httpClient.PutAsync<List<NominationOfferItemDto>, ContractNominationDataDto>($"api/org/{_orgCode}/ContractNomination/{_nominationNumber}/AcceptNominationOffer", offerItems);
    }

    public async Task<ContractNominationDataDto> UpdateNominationOfferAsync(List<NominationOfferItemDto> offerItems)
    {
        return await _httpClient.PutAsync<List<NominationOfferItemDto>, ContractNominationDataDto>($"api/org/{_orgCode}/ContractNomination/{_nominationNumber}/NominationOffer", offerItems);
    }

    public Task<ContractNominationDataDto> UpdateAsync(ContractNominationUpdateDto item)
    {
        throw new NotImplementedException();
    }
}
