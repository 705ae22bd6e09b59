/*
 * Daily total for one area and profile on a settlement date. It is addressable by a composite key
 * string.
 */
namespace BraroLio.Settlements.Model;

public class DailyProfile
{
    public string KeyValue => KeyValueName(Area, ProfileName);
    public string Area { get; set; } = string.Empty;
    public string ProfileName { get; set; } = string.Empty;
    public DateTime SettlementDate { get; set; }
    public decimal DailyTotal { get; set; }

    /// <summary>
    /// Joins the type name, area and profile with dashes. Area "A1" and ProfileName "P" give
    /// "DailyProfile-A1-P". Empty parts still leave both dashes.
    /// </summary>
    public static string KeyValueName(string Area, string ProfileName)
    {
        return $"{nameof(DailyProfile)}-{Area}-{ProfileName}";
    }
}
