/*
 * Invoice summary contract: two indexers return an instance for an id, with product and Msats
 * config providers and a logger, and one of them also takes an invoice data provider. Each
 * instance can run invoice checks and return a check response.
 */
using Microsoft.Extensions.Logging;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Response;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ExternalData;

namespace BraroLio.Taldaza.SharedModel.Interfaces;

public interface IInvoiceSummary : IEntity<IInvoiceSummaryInstance, 
    InvoiceSummaryDataDto, 
    InvoiceSummaryUpdateDto, 
    InvoiceSummaryQueryDto,
    InvoiceSummaryItemDto>
{
    /// <summary>
    /// Because of the new modifier, lookups through an IInvoiceSummary reference bind to these
    /// indexers rather than to any inherited indexer with the same signature.
    /// </summary>
    new IInvoiceSummaryInstance this[int id, 
        IProductDataProvider productDataProvider, 
        IMsatsConfigProvider msatsProvider, 
        IInvoiceDataProvider invoiceDataProvider, 
        ILogger logger]  { get; }

    new IInvoiceSummaryInstance this[int id, 
        IProductDataProvider productDataProvider, 
        IMsatsConfigProvider msatsProvider, 
        ILogger logger]  { get; }

    Task<List<OrgInvoiceDistributorSummaryDto>> GetOrgInvoiceSummary();
}

public interface IInvoiceSummaryInstance : IEntityInstance<
    InvoiceSummaryDataDto,
    InvoiceSummaryUpdateDto>
{
    /// <summary>
    /// When a caller omits force, the value false is fixed at that call site.
    /// </summary>
    Task<TaldazaInvoiceCheckResponse> ProcessInvoiceChecks(bool force = false);
}
