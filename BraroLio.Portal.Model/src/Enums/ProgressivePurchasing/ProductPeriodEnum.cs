/*
 * Product period lengths 0 to 3, each with a short Description code. Each alias below repeats the
 * code of its base member, so FinYear and Financial both carry "FY". Whichever name a value
 * resolves to, its Description stays the same.
 */
using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums.ProgressivePurchasing
{
    public enum ProductPeriodEnum
    {
        [Description("CY")] CalendarYear,
        [Description("FY")] FinancialYear,
        [Description("M")] Month,
        [Description("Q")] Quarter,

        // Names the callers use for the members above.
        [Description("CY")] Calendar = CalendarYear,
        [Description("FY")] Financial = FinancialYear,
        [Description("FY")] FinYear = FinancialYear,
        [Description("M")] Monthly = Month,
        [Description("Q")] Quarterly = Quarter
    }
}
