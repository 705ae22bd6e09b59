/*
 * Reads finance records from an external organisation's system and returns them as the portal's
 * own Invoice, Payment, Allocation and Statement entities or as DTOs.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.ExternalOrgs;
using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The <see cref="IExternalFinanceTransaction"/> represents an  interface for bank Transaction accounts in an external organisation.
/// External Organisationa are companies using solutions integrated with Alsalio but are not hosted by the Alsalio system.
/// </summary>
public interface IExternalFinanceTransaction : IExternalOrgEntity
{
    /// <summary>
    /// Both date bounds are nullable and default to null; the next overload selects by a nullable
    /// starting key instead.
    /// </summary>
    Task<List<ExternalCisBankTransactionDto>> GetBankTransactions(string accountNumber, DateTime? startDate = default, DateTime? endDate = default);
    Task<List<ExternalCisBankTransactionDto>> GetBankTransactions(string accountNumber, int? FromKey = default);

    Task<ExternalCisBankTransactionDto> GetBankTransaction(int key);

    /// <summary>
    /// Each lookup has an integer-id overload and a string overload; the string takes an invoice
    /// number or payment name rather than an id.
    /// </summary>
    Task<Invoice> GetExternalInvoice(int externalInvoiceId);
    Task<Invoice> GetExternalInvoice(string invoiceNumber);
    Task<Payment> GetExternalPayment(int externalPaymentId);
    Task<Payment> GetExternalPayment(string externalPaymentName);

    /// <summary>
    /// Returns integer ids only, with minValue defaulting to 0; each full record comes from
    /// GetExternalAllocation.
    /// </summary>
    Task<List<int>> GetExternalAllocations(string accountNum, int minValue=0);
    Task<Allocation> GetExternalAllocation(int externalAllocationId);
    Task<List<Allocation>> GetExternalAllocationForInvoice(int externalInvoiceId);


    /// <summary>
    /// Returns a named tuple: the Statement plus three related string ids, which callers read by
    /// name as remittanceId, EdiChargesId and EdiInvoiceId.
    /// </summary>
    Task<(Statement statement, string remittanceId, string EdiChargesId, string EdiInvoiceId)> GetExternalStatement(int externalStatementId);

    /// <summary>
    /// Invoice records are keyed by account number, while the statement and charge record lookups
    /// below take an integer account id.
    /// </summary>
    Task<List<InvoiceRecordDto>> GetInvoiceRecordsByAccountNumberAsync(string accountNumber);

    Task<List<StatementRecordDto>> GetStatementRecordsByAccountIdAsync(int accountId);

    /// <summary>
    /// isStatement is optional and defaults to false.
    /// </summary>
    Task<List<MetricInvoiceChargeBreakDownRecordDto>> GetMetricInvoiceChargeRecordsByAccountIdAsync(int accountId, bool isStatement = false);

    /// <summary>
    /// Returns the file location as a string for an integer external invoice id.
    /// </summary>
    Task<string> GetExternalInvoiceFileLocation(int externalInvoiceId);
}
