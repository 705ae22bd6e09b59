/*
 * CSV row for one trial balance line: ledger account, network, total, customer, account and
 * transaction ids, with FREEZE_DTTM read as day/month/year; the strings have no defaults and stay
 * null when unset.
 */
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model;

public class TrialBalance
{
    public string GL_ACCT { get; set; }
    public string Network { get; set; }
    public decimal Total { get; set; }
    public string ACCOUNT_TYPE_DESC { get; set; }
    public string CUST_NAME { get; set; }
    public string ACCT_ID { get; set; }
    public string FT_ID { get; set; }
    public string FT_TYPE_FLG { get; set; }

    public string ParentAccountId { get; set; }

    [Format("dd/MM/yyyy")]
    public DateTime FREEZE_DTTM { get; set; }

    public string InvoiceNumber { get; set; }
    public string Nmi { get; set; }
    public string Name { get; set; }
}
