/*
 * Builds site-relative page paths under an organisation for Taldaza invoice, remittance,
 * distributor and reconciliation pages. Values are inserted as given, without URL encoding, so a
 * slash or comma in them becomes part of the path.
 */
using System.Collections.Generic;

namespace BraroLio.Taldaza.FrontEnd.Helpers;

public class UrlHelpers
{
    public static string GetInvoiceSummaryUrl(string org, string invoiceNo)
    {
        return "/Org/" + org + "/Taldaza/InvoiceDetails/" + invoiceNo;
    }

    public static string GetRemittanceUrl(string org, int remittanceId)
    {
        return $"/Org/{org}/Taldaza/RemittanceDetails/{remittanceId}";
    }

    public static string GetDistributorUrl(string org, int distributorId)
    {
        return $"/Org/{org}/Taldaza/Distributors/{distributorId}";
    }

    public static string GetRemittancePrintUrl(string org, string paymentRef)
    {
        return "/Org/" + org + "/Taldaza/RemittanceSummaryPrint/" + paymentRef;
    }

    public static string GetInvoiceReconciliationDetailsUrl(string org, string invoiceNo)
    {
        return "/Org/" + org + "/Taldaza/Reconciliation/Details/Invoice/" + invoiceNo;
    }

    /// <summary>
    /// Picks the page by list size. One invoice gives the single-invoice path. Two or more give a
    /// comma-joined list, so ["A1","B2"] becomes .../Invoices/A1,B2. An empty list gives the
    /// organisation's reconciliation page.
    /// </summary>
    public static string GetInvoicesReconciliationDetailsUrl(string org, List<string> invoiceList)
    {
        // Only one invoice number - return page to view one invoice
        if (invoiceList.Count == 1)
        {
            return GetInvoiceReconciliationDetailsUrl(org, invoiceList[0]);
        }

        // Multiple invoices - return page to view all invoices
        if (invoiceList.Count > 1)
        {
            string invoiceIds = string.Join(",", invoiceList);
            return ($"/Org/{org}/Taldaza/Reconciliation/Details/Invoices/{invoiceIds}");
        }

        // No invoices - just the default per organisation Recon page
        return ($"/Org/{org}/Taldaza/Reconciliation/Details");
    }
}
