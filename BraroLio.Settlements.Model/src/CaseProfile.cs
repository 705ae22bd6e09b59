/*
 * Holds one profile value for a settlement date and period, with helpers that build a lookup key
 * and move the date to another year.
 */
namespace BraroLio.Settlements.Model
{
    public class CaseProfile
    {
        public CaseProfile() { }

        public DateTime SettlementDate { get; set; }
        public int PeriodId { get; set; }
        public string Area { get; set; } = string.Empty;
        public string ProfileName { get; set; } = string.Empty;
        public decimal Value { get; set; }

        public string KeyValue(int caseId)
        {
            return KeyValue(caseId, Area, ProfileName);
        }

        public static string KeyValue(int caseId, string Area, string ProfileName)
        {
            // Example: case 7, area X and profile P give "CaseProfile-7-X-P". The instance
            // overload passes its own Area and ProfileName.
            return $"{nameof(CaseProfile)}-{caseId}-{Area}-{ProfileName}";
        }

        public CaseProfile SetYear(int year)
        {
            // This keeps the month and day but drops any time of day. The DateTime constructor
            // throws for 29 February when the target year is not a leap year. The instance is
            // changed in place and returned for chaining.
            SettlementDate = new DateTime(year, SettlementDate.Month, SettlementDate.Day);
            return this;
        }
    }
}
