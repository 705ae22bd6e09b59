/*
 * Routes an org's payments through Payments, which builds the service with no resource pair. The
 * routes list, create, export, describe, or read one payment by its number.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Payments of an org (Portal.Client.Service's PortalPaymentService and PortalPaymentInstanceService): api/org/{org}/payment...
/// Portal.Service limits the payments to the caller's accounts itself.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/Payment")]
public class PaymentController : PortalControllerBase
{
    private IPayment Payments(string org) => Portal.Create().Org[org].Payment;

    [HttpGet]
    public Task<QueryResult<PaymentItemDto>> List(string org, [FromQuery] PaymentQueryDto query) => Payments(org).ListAsync(query);

    [HttpPost]
    public Task<PaymentDataDto> Create(string org, PaymentUpdateDto item) => Payments(org).CreateAsync(item);

    [HttpGet("download")]
    public Task<PortalFileDataDto> DownLoad(string org, [FromQuery] PaymentQueryDto query, string? format) =>
        Payments(org).DownLoadAsync(query, format);

    [HttpGet("info")]
    [AllowAnonymous]
    public MetaData Info(string org) => Payments(org).Info();

    /// <summary>
    /// Payment numbers are strings, and routing prefers literal segments, so download and info go
    /// to their own actions. A payment numbered "info" cannot be read here.
    /// </summary>
    [HttpGet("{paymentNumber}")]
    public Task<PaymentDataDto> Get(string org, string paymentNumber) => Payments(org)[paymentNumber].DataAsync();
}
