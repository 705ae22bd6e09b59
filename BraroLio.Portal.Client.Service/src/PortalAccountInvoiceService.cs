/*
 * Collection service for the invoices of one account. It reuses the generic list, download, create
 * and info calls but routes them all under api/org/{org}/Account/{account}/invoices. The string
 * indexer returns a client for one invoice number.
 */
using Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalAccountInvoiceService : ClientEntityService<InvoiceDataDto, InvoiceUpdateDto,
        InvoiceUpdateDtoValidator, InvoiceUpdateDto, InvoiceUpdateDtoValidator, InvoiceQueryDto,
        InvoiceQueryRequestValidator, InvoiceItemDto>,
    IInvoice
{
    private readonly string _accountNumber;

    public override string EntityName => "invoice";
    /// <summary>
    /// Overriding Api moves every inherited call here, so EntityName never appears in a route. List
    /// hits .../invoices and download hits .../invoices/download.
    /// </summary>
    public override string Api => $"api/org/{_orgCode}/Account/{_accountNumber}/invoices";

    public PortalAccountInvoiceService(IHttpClientService httpClient, string orgCode, string accountNumber) : base(
        httpClient, orgCode)
    {
        this._accountNumber = accountNumber;
    }

    public IInvoiceInstance this[string name] => new PortalAccountInvoiceInstanceService(_httpClient, _orgCode, _accountNumber, name);

    public IInvoiceInstance this[int id] => throw new NotImplementedException();


    public Task<List<InvoiceHistoryDto>> GetInvoiceHistoryAsync(DateOnly startDate, DateOnly endDate)
    {
        throw new NotImplementedException();
    }
}
