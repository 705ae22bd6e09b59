using BraroLio.Taldaza.SharedModel.Interfaces;

namespace BraroLio.Taldaza.SharedModel;

/// <summary>
/// Groups the repositories for one organisation's TALDAZA data. It is disposable, so whoever obtains
/// an instance owns it and should dispose it.
/// </summary>
public interface ITaldazaService : IDisposable
{
    /// <summary>
    /// Repository for handling exceptions.
    /// </summary>
    ITaldazaExceptions Exceptions { get;}

    /// <summary>
    /// Repository for handling invoice files.
    /// </summary>
    IInvoiceFile InvoiceFile { get; }

    /// <summary>
    /// Repository for handling TALDAZA files.
    /// </summary>
    ITaldazaFile TaldazaFile { get; }

    /// <summary>
    /// Repository for handling invoice summaries.
    /// </summary>
    IInvoiceSummary InvoiceSummary { get; }

    /// <summary>
    /// Repository for handling invoice line items.
    /// </summary>
    IInvoiceLineItem LineItems { get; }

    /// <summary>
    /// Repository for handling remittance details.
    /// </summary>
    IRemittanceDetail RemittanceDetail { get; }

    /// <summary>
    /// Repository for handling taldaza remittance details.
    /// </summary>
    ITaldazaRemittanceDetailSummary RemittanceDetailSummary { get; }

    /// <summary>
    /// Repository for handling distributors.
    /// </summary>
    IDistributor Distributor { get; }

    /// <summary>
    /// Repository for handling disputes.
    /// </summary>
    IDispute Dispute { get; }

    /// <summary>
    /// Repository for handling reconciliation results.
    /// </summary>
    IReconciliationResult ReconciliationResult { get; }
}
