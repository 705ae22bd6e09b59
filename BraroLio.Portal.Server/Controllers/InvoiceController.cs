/*
 * Routes an org's invoices, and one account's invoices, to the portal service, both reached
 * through Portal.Create with no resource pair. Org-wide actions go through Invoices and account
 * actions through AccountInvoices. Each per-invoice action indexes the collection by invoice
 * number before reading, changing, deleting or streaming the invoice. Listing and file export take
 * the same query DTO, and Info answers without sign-in.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Invoices of an org and of one account (Portal.Client.Service's PortalInvoiceService, PortalInvoiceInstanceService,
/// PortalAccountInvoiceService and PortalAccountInvoiceInstanceService): api/org/{org}/invoice...
/// Portal.Service checks the caller's access to the invoice's account itself.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}")]
public class InvoiceController : PortalControllerBase
{
    private IInvoice Invoices(string org) => Portal.Create().Org[org].Invoice;

    private IInvoice AccountInvoices(string org, string account) => Portal.Create().Org[org].Account[account].Invoices;

    [HttpGet("Invoice")]
    public Task<QueryResult<InvoiceItemDto>> List(string org, [FromQuery] InvoiceQueryDto query) => Invoices(org).ListAsync(query);

    [HttpPost("Invoice")]
    public Task<InvoiceDataDto> Create(string org, InvoiceUpdateDto item) => Invoices(org).CreateAsync(item);

    /// <summary>
    /// Literal segments outrank the {invoiceNumber} parameter in routing, so Invoice/download,
    /// Invoice/history and Invoice/info reach their own actions. An invoice numbered "info"
    /// therefore cannot be read through Get.
    /// </summary>
    [HttpGet("Invoice/download")]
    public Task<PortalFileDataDto> DownLoad(string org, [FromQuery] InvoiceQueryDto query, string? format) =>
        Invoices(org).DownLoadAsync(query, format);

    /// <summary>
    /// Both dates bind from the query string as startDate and endDate, and the range goes to the
    /// service unchanged.
    /// </summary>
    [HttpGet("Invoice/history")]
    public Task<List<InvoiceHistoryDto>> History(string org, DateOnly startDate, DateOnly endDate) =>
        Invoices(org).GetInvoiceHistoryAsync(startDate, endDate);

    /// <summary>
    /// Info is synchronous and open to anonymous callers, while the rest of the controller needs a
    /// signed-in user.
    /// </summary>
    [HttpGet("Invoice/info")]
    [AllowAnonymous]
    public MetaData Info(string org) => Invoices(org).Info();

    [HttpGet("Invoice/{invoiceNumber}")]
    public Task<InvoiceDataDto> Get(string org, string invoiceNumber) => Invoices(org)[invoiceNumber].DataAsync();

    [HttpPut("Invoice/{invoiceNumber}")]
    public Task<InvoiceDataDto> Update(string org, string invoiceNumber, InvoiceUpdateDto item) =>
        Invoices(org)[invoiceNumber].UpdateAsync(item);

    [HttpDelete("Invoice/{invoiceNumber}")]
    public Task Delete(string org, string invoiceNumber) => Invoices(org)[invoiceNumber].DeleteAsync();

    [HttpGet("Invoice/{invoiceNumber}/Diagram")]
    public Task<InvoiceRelatedDiagramDto> Diagram(string org, string invoiceNumber) =>
        Invoices(org)[invoiceNumber].GetInvoiceRelatedDiagramAsync();

    /// <summary>
    /// Unlike DownLoad, which returns a PortalFileDataDto for a query, this streams one invoice's
    /// document through FileStreamResult, labelled application/pdf.
    /// </summary>
    [HttpGet("Invoice/{invoiceNumber}/download")]
    public async Task<FileStreamResult> Download(string org, string invoiceNumber) =>
        File(await Invoices(org)[invoiceNumber].DownloadAsync(), "application/pdf");

    [HttpGet("Invoice/{invoiceNumber}/lineitems")]
    public Task<List<InvoiceLineItemDto>> LineItems(string org, string invoiceNumber) =>
        Invoices(org)[invoiceNumber].GetInvoiceLineItemsAsync();

    /// <summary>
    /// The account routes mirror the org ones but reach the invoices through
    /// Org[org].Account[account].
    /// </summary>
    [HttpGet("Account/{account}/invoices")]
    public Task<QueryResult<InvoiceItemDto>> AccountList(string org, string account, [FromQuery] InvoiceQueryDto query) =>
        AccountInvoices(org, account).ListAsync(query);

    [HttpPost("Account/{account}/invoices")]
    public Task<InvoiceDataDto> AccountCreate(string org, string account, InvoiceUpdateDto item) =>
        AccountInvoices(org, account).CreateAsync(item);

    [HttpGet("Account/{account}/invoices/download")]
    public Task<PortalFileDataDto> AccountDownLoad(string org, string account, [FromQuery] InvoiceQueryDto query, string? format) =>
        AccountInvoices(org, account).DownLoadAsync(query, format);

    [HttpGet("Account/{account}/invoices/info")]
    [AllowAnonymous]
    public MetaData AccountInfo(string org, string account) => AccountInvoices(org, account).Info();

    // Portal.Client.Service names this GET (answering the invoice) DeleteAsync; a GET reads, so it reads the invoice.
    [HttpGet("Account/{account}/Invoice/{invoiceNumber}")]
    public Task<InvoiceDataDto> AccountGet(string org, string account, string invoiceNumber) =>
        AccountInvoices(org, account)[invoiceNumber].DataAsync();
}
