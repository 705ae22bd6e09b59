/*
 * Client for one invoice of an account in an organisation. The invoice is addressed by invoice
 * number or by a positive numeric id, and both are kept as the invoice number text that
 * InstanceUrl places in the route.
 */
using Common.Exceptions;
using Common.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

internal class PortalAccountInvoiceInstanceService : IInvoiceInstance
{
    private readonly string _orgCode;
    private string _invoiceNumber;
    private string _accountNumber;
    private IHttpClientService _httpClient;

    public PortalAccountInvoiceInstanceService(IHttpClientService httpClient, string orgCode,
        string account, string name)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
        _invoiceNumber = name;
        _accountNumber = account;
    }

    /// <summary>
    /// A zero or negative id throws AlsalioInvalidReferenceException before the invoice and account
    /// numbers are set.
    /// </summary>
    public PortalAccountInvoiceInstanceService(IHttpClientService httpClient, string orgCode,
        string account, int id)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
        if (id <= 0)
            throw new AlsalioInvalidReferenceException($"Invalid invoice id : {id}");
        // Id 42 becomes invoice number "42", giving the same route as constructing with the name
        // "42".
        _invoiceNumber = id.ToString();
        _accountNumber = account;
    }


    public IInvoice Invoices => throw new NotImplementedException();

    public IPayment Payments => throw new NotImplementedException();

    public ITransaction Transactions => throw new NotImplementedException();

    public IInteraction Interactions => throw new NotImplementedException();

    public Task<InvoiceDataDto> DataAsync()
    {
        throw new NotImplementedException();
    }

    public async Task<InvoiceDataDto> DeleteAsync()
    {
        return await _httpClient.GetAsync<InvoiceDataDto>(InstanceUrl(_invoiceNumber));
    }

    public Task<Stream> DownloadAsync()
    {
        throw new NotImplementedException();
    }

    public Task<List<InvoiceLineItemDto>> GetInvoiceLineItemsAsync()
    {
        throw new NotImplementedException();
    }

    public Task<InvoiceRelatedDiagramDto> GetInvoiceRelatedDiagramAsync()
    {
        throw new NotImplementedException();
    }

    public Task<InvoiceDataDto> UpdateAsync(InvoiceUpdateDto item)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Because this is an explicit interface implementation, a caller holding
    /// IEntityInstance&lt;InvoiceDataDto, InvoiceUpdateDto&gt; reaches this method, not the public
    /// DeleteAsync above.
    /// </summary>
    Task IEntityInstance<InvoiceDataDto, InvoiceUpdateDto>.DeleteAsync()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The invoice number is inserted unencoded. Org "org1", account "A1" and invoice "42" give
    /// api/org/org1/Account/A1/Invoice/42.
    /// </summary>
    private string InstanceUrl(string invoiceNumber)
    {
        return $"api/org/{_orgCode}/Account/{_accountNumber}/Invoice/{invoiceNumber}";
    }
}
