/*
 * Journal line shared by three empty subclasses that differ only by type; Amount uses the 0.00
 * Format, so 12.5 is written as 12.50.
 */
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model;

public class WholesaleJournalBase
{
    public string Account { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    [Format("0.00")]
    public decimal Amount { get; set; }
}

public class WholesaleJournalFixed : WholesaleJournalBase;

public class WholesaleJournalFloating : WholesaleJournalBase;

public class WholesaleJournalFixedPriorMonth : WholesaleJournalBase;
