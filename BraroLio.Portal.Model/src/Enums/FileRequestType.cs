/*
 * Lists the kinds of file a file request can ask for, numbered from NEM12 at 0, with alias names
 * sharing their target's value.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum FileRequestType
    {
        /// <summary>
        /// Implicit numbering from 0; inserting a member shifts every later value and any stored
        /// number.
        /// </summary>
        NEM12,
        Nem12 = NEM12,
        NEM13,
        Nem13 = NEM13,
        NEM1213,
        Nem1213 = NEM1213,
        Nem12And13 = NEM1213,
        ChannelReads,
        DailySummary,
        AccountFinance,
        BillingInvoices,
        BillingStatements,
        BillingEDI,
        BillingDocuments,
        /// <summary>
        /// Test variants take 10 to 12, after BillingDocuments at 9.
        /// </summary>
        TESTNEM12,
        TestNem12 = TESTNEM12,
        TESTNEM13,
        TestNem13 = TESTNEM13,
        TESTNEM1213,
        TestNem1213 = TESTNEM1213,
        DetailUsage,
        DetailUsageMeterData = DetailUsage,
        DetailUsageDownload = DetailUsage,
        DetailUsageDataCSV = DetailUsage,
        /// <summary>
        /// TaldazaInvoice is 14: the DetailUsage aliases take no number, so it follows DetailUsage
        /// at 13.
        /// </summary>
        TaldazaInvoice,
        AccountDocument,
        InvoicePdf,
        StatementPdf,
        AccountTransactions,
        Nem13Hhr,
        Account,
        File,
        Download,
        CsvWithHeaderRecords,
    }
}
