/*
 * Gathers the Taldaza entity clients of one organisation. Each client is built once in the
 * constructor and exposed through a read-only property. The properties are never reassigned, so
 * callers share one client per entity for the life of this object.
 */
using Common.Interfaces;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Interfaces;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// The Taldaza repositories of one organisation, each calling "api/org/{orgCode}/taldaza/...".
/// It holds nothing to release; Dispose is there for the interface.
/// </summary>
public class TaldazaClientService : ITaldazaService
{
    public TaldazaClientService(IHttpClientService httpClient, string orgCode)
    {
        // Every client gets the same HTTP client and org code, so all of them address the same
        // organisation. A repository added to the interface needs a matching line here and a
        // property below.
        Exceptions = new TaldazaExceptionsClient(httpClient, orgCode);
        InvoiceFile = new TaldazaInvoiceFileClient(httpClient, orgCode);
        TaldazaFile = new TaldazaFileClient(httpClient, orgCode);
        InvoiceSummary = new TaldazaInvoiceSummaryClient(httpClient, orgCode);
        LineItems = new TaldazaLineItemClient(httpClient, orgCode);
        RemittanceDetail = new TaldazaRemittanceDetailClient(httpClient, orgCode);
        RemittanceDetailSummary = new TaldazaRemittanceSummaryClient(httpClient, orgCode);
        Distributor = new TaldazaDistributorClient(httpClient, orgCode);
        Dispute = new TaldazaDisputeClient(httpClient, orgCode);
        ReconciliationResult = new TaldazaReconciliationClient(httpClient, orgCode);
    }

    public ITaldazaExceptions Exceptions { get; }
    public IInvoiceFile InvoiceFile { get; }
    public ITaldazaFile TaldazaFile { get; }
    public IInvoiceSummary InvoiceSummary { get; }
    public IInvoiceLineItem LineItems { get; }
    public IRemittanceDetail RemittanceDetail { get; }
    public ITaldazaRemittanceDetailSummary RemittanceDetailSummary { get; }
    public IDistributor Distributor { get; }
    public IDispute Dispute { get; }
    public IReconciliationResult ReconciliationResult { get; }

    public void Dispose()
    {
    }
}
