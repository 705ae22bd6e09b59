using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Extensions.Logging;
using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Portal.Model.Interface.ExternalData
{
    /// <summary>
    /// Market Database accessed via Connection string "AemoMarket"
    /// </summary>
    public interface IAemoMarket : IDisposable
    {
        // The Organization Name
        string? Org { get; set; }

        // functions
        /// <summary>
        /// Sends the asynchronous market transaction.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request">The request.</param>
        /// <returns>System.String.</returns>
        string SendAsyncMarketTransaction<T>(IMarketTransactionRequest<T> request);

        /// <summary>
        /// Return the GSAT_HIStorical_DLF table
        /// </summary>
        /// <param name="fromLastUpdated">The SQL Logical Date to start inclusive</param>
        /// <returns>DbDataReader representing the rows</returns>
        DbDataReader? GetDLF(DateTime fromLastUpdated);
        /// <summary>
        /// Null when no record matches the id.
        /// </summary>
        TransactionRecord? GetTransactionRecord(string transactionId);
        /// <summary>
        /// Records that refer to the given transaction; the list may be null.
        /// </summary>
        List<TransactionRecord>? GetTransactionRecordsThatHaveReference(string transactionId);
        /// <summary>
        /// All records from the given time onward.
        /// </summary>
        List<TransactionRecord> GetTransactionRecords(DateTime fromDateTime);
        /// <summary>
        /// Records for one site and report type from the given date.
        /// </summary>
        List<TransactionRecord> GetSiteTransactionRecords(DateTime fromDate, ReportType reportType, string site);
        /// <summary>
        /// The record's content as CSV text.
        /// </summary>
        string GetCsv(Guid recordId);
        /// <summary>
        /// Reads one named property of a record.
        /// </summary>
        string GetProperty(Guid recordId, string name);

        // New data access functions standard on the MarketDb
        IEnumerable<T> GetRows<T>(string org, DateTime fromTimeStamp, DateTime toTimeStamp, ILogger log);

        /// <summary>
        /// Finds the timestamp for the next batch of at most maxRows; null means there is no more.
        /// </summary>
        DateTime? GetNextTimeStamp<T>(string org, DateTime lastChanged, int maxRows, ILogger log);

        /// <summary>
        /// Gets the TaldaZa Invoices from Imported_Invoice_File_LNSP in MDB
        /// </summary>
        /// <param name="issuedFrom">Date from which to return the Issued Invoices</param>
        /// <param name="issuedUntil">Date up to which to return the Issued Invoices</param>
        /// <returns></returns>
        List<string> GetTaldazaInvoices(DateTime issuedFrom, DateTime issuedUntil);

        /// <summary>
        /// Gets the TaldaZa Invoice Lines from Imported_Invoice_File_LNSP in MDB
        /// </summary>
        /// <param name="invoiceNumber"> Invoice Number to get lines for</param>
        /// <returns></returns>
        public DbDataReader GetTaldazaInvoiceLines(string invoiceNumber);

        /// <summary>
        /// Earliest read date available.
        /// </summary>
        DateTime GetFirstReadDate();
    }

    /// <summary>
    /// Org, request time in UTC, payload and transaction type, sent to the market.
    /// </summary>
    public interface IMarketTransactionRequest<T>
    {
        string Org { get; set; }
        DateTime RequestDateUtc { get; set; }
        T Transaction { get; set; }
        MarketTransactionType Type { get; set; }
    }
}
