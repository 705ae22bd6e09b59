/*
 * Routes buy order (nomination) actions to the org's ContractNomination collection, indexing one
 * nomination by its number for the per-order and offer actions, and forwards SMS code requests to
 * the portal itself. Each call creates its portal with no resource or permission.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using SmsRequest = BraroLio.Portal.Client.Service.PortalService.SmsRequest;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Buy orders (nominations) and their offers (Portal.Client.Service's PortalContractNominationService and
/// PortalContractNominationInstanceService), and the buy order's SMS code (Portal.Client.Service's PortalService.SendSMS):
/// api/org/{org}/ContractNomination. Portal.Service checks no resource on these members.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/ContractNomination")]
public class ContractNominationController : PortalControllerBase
{
    private IContractNomination Nominations(string org) => Portal.Create().Org[org].ContractNomination;

    [HttpGet]
    public Task<QueryResult<ContractNominationItemDto>> List(string org, [FromQuery] ContractNominationQueryDto query) =>
        Nominations(org).ListAsync(query);

    [HttpPost]
    public Task<ContractNominationDataDto> Create(string org, ContractNominationCreateDto item) =>
        Nominations(org).CreateAsync(item);

    /// <summary>
    /// update-status has no number in its route and is called on the collection, not on one
    /// nomination.
    /// </summary>
    [HttpPut("update-status")]
    public Task UpdateStatus(string org, UpdateNominationStatusDto item) => Nominations(org).UpdateNominationStatusAsync(item);

    /// <summary>An empty content sends the user a code; a content is the code the user typed, checked.</summary>
    [HttpPost("sendsms")]
    public Task<bool> SendSms(string org, SmsRequest item) => Portal.Create().SendSMS(item.toMobileNumber, item.content, org);

    /// <summary>
    /// number is a string segment that indexes one nomination; the actions below act on it.
    /// </summary>
    [HttpGet("{number}")]
    public Task<ContractNominationDataDto> Get(string org, string number) => Nominations(org)[number].DataAsync();

    [HttpPut("{number}/assign-trader")]
    public Task<ContractNominationDataDto> AssignTrader(string org, string number, AssignTraderRequestDto item) =>
        Nominations(org)[number].AssignTraderAsync(item);

    /// <summary>
    /// POST sends a list of offer items to create, and PUT sends the same shape to update; both
    /// answer with the whole nomination.
    /// </summary>
    [HttpPost("{number}/NominationOffer")]
    public Task<ContractNominationDataDto> CreateOffer(string org, string number, List<NominationOfferItemDto> items) =>
        Nominations(org)[number].CreateNominationOfferAsync(items);

    [HttpPut("{number}/NominationOffer")]
    public Task<ContractNominationDataDto> UpdateOffer(string org, string number, List<NominationOfferItemDto> items) =>
        Nominations(org)[number].UpdateNominationOfferAsync(items);

    /// <summary>
    /// Removes one offer by its integer id, answering true or false instead of the nomination.
    /// </summary>
    [HttpDelete("{number}/NominationOffer/{id:int}")]
    public Task<bool> DeleteOffer(string org, string number, int id) => Nominations(org)[number].DeleteNominationOfferAsync(id);

    /// <summary>
    /// Updates a single offer item, unlike the list-based update above.
    /// </summary>
    [HttpPut("{number}/NominationOfferItem")]
    public Task<ContractNominationDataDto> UpdateOfferItem(string org, string number, NominationOfferItemDto item) =>
        Nominations(org)[number].UpdateNominationOfferItemAsync(item);

    /// <summary>
    /// Acceptance sends the chosen offer items as a list and answers with the nomination's data.
    /// </summary>
    [HttpPut("{number}/AcceptNominationOffer")]
    public Task<ContractNominationDataDto> AcceptOffer(string org, string number, List<NominationOfferItemDto> items) =>
        Nominations(org)[number].AcceptNominationOfferAsync(items);
}
