namespace BraroLio.Portal.Model.Enums
{
    public enum FileRequestType
    {
        /// <summary>
        /// Implicit numbering from 0; inserting a member shifts every later value and any stored
        /// number.
        /// </summary>
        NEM12,
        NEM13,
        NEM1213,
        ChannelReads,
        DailySummary,
        AccountFinance,
        BillingInvoices,
        BillingStatements,
        BillingEDI,
        BillingDocuments,
        TESTNEM12,
        TESTNEM13,
        TESTNEM1213,
        DetailUsage,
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

        // Names the callers use for the members above.
        Nem12 = NEM12,
        Nem13 = NEM13,
        Nem1213 = NEM1213,
        Nem12And13 = NEM1213,
        TestNem12 = TESTNEM12,
        TestNem13 = TESTNEM13,
        TestNem1213 = TESTNEM1213,
        DetailUsageMeterData = DetailUsage,
        DetailUsageDownload = DetailUsage,
        DetailUsageDataCSV = DetailUsage,
    }
}
