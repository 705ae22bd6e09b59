/*
 * Turns a short period code string into a product period enum value.
 */
namespace BraroLio.Portal.Model.Enums.ProgressivePurchasing
{
    public static class ProductPeriodEnumExtension
    {
        public static ProductPeriodEnum? GetDatePeriodEnum(this string period)
        {
            // Matching is exact and case-sensitive: "CY", "FY", "M" and "Q" are recognised. Any
            // other string, such as "cy" or "", returns null, and so does a null input, because
            // the discard arm matches it.
            return period switch
            {
                "CY" => ProductPeriodEnum.CalendarYear,
                "FY" => ProductPeriodEnum.FinancialYear,
                "M" => ProductPeriodEnum.Month,
                "Q" => ProductPeriodEnum.Quarter,
                _ => null,
            };
        }
    }
}
