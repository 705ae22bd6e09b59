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
    }
}
