/*
 * Reads and updates one tranche, named by the integer id in the class route, through the org's
 * PurchaseContractPeriod service. Both updates need Write and return the tranche's data.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// An agreement's tranches (Portal.Client.Service's PortalPpContractPeriodInstanceService): api/org/{org}/PurchaseContractPeriod/{id},
/// under the tranches tab's resource.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/PurchaseContractPeriod/{id:int}")]
public class PurchaseContractPeriodController : PortalControllerBase
{
    /// <summary>
    /// Because the class route constrains id to int, a non-numeric id matches none of these
    /// actions.
    /// </summary>
    private const string Resource = "/org/pp/purchaseContractPeriod";

    [HttpGet]
    public Task<PurchaseContractPeriodDataDto> Get(string org, int id) =>
        Portal.Create((Resource, Permission.Read)).Org[org].PurchaseContractPeriod[id].DataAsync();

    [HttpPut]
    public Task<PurchaseContractPeriodDataDto> Update(string org, int id, PurchaseContractPeriodUpdateDto item) =>
        Portal.Create((Resource, Permission.Write)).Org[org].PurchaseContractPeriod[id].UpdateAsync(item);

    /// <summary>
    /// This is a second update of the same tranche with its own body type. The literal segment
    /// keeps it apart from the plain PUT, which adds nothing to the class route.
    /// </summary>
    [HttpPut("update-ecproductperiod")]
    public Task<PurchaseContractPeriodDataDto> UpdateEnvironmentCertificatePeriod(string org, int id,
        PurchaseContractEnvironmentCertificatePeriodUpdateDto item) =>
        Portal.Create((Resource, Permission.Write)).Org[org].PurchaseContractPeriod[id].UpdateEnvironmenCertificatePeriodAsync(item);
}
