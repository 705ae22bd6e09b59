/*
 * Holds the three credentials used to send SMS, either left empty or filled by setting name from a
 * list of org setting rows.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service;

public class SMSSettings
{
    public const string ServiceIDSettingName = "ServiceID";
    public const string AccountSIDSettingName = "AccountSID";
    public const string AuthTokenSettingName = "AuthToken";
    public string AccountSID { get; set; } = string.Empty;
    public string AuthToken { get; set; } = string.Empty;
    public string ServiceID { get; set; } = string.Empty;

    public SMSSettings() { }

    public SMSSettings(string orgCode, List<OrgSettingItemDto> orgSettings)
    {

        var orgCodes = orgSettings.Select(x => x.OrgCode).Distinct().ToList();
        // ToDictionary throws if two rows share a SettingName, so the list must hold each setting
        // at most once, even across orgs.
        var values = orgSettings.ToDictionary(x => x.SettingName, x => x);

        ServiceID    = GetValue(orgCodes, orgCode, values, ServiceIDSettingName,true);
        AccountSID   = GetValue(orgCodes, orgCode, values, AccountSIDSettingName,true);
        AuthToken    = GetValue(orgCodes, orgCode, values, AuthTokenSettingName,true);

    }

    static string? GetValue(List<string> orgCodes, string orgCode, Dictionary<string, OrgSettingItemDto> values,
        string settingName, bool defaultOverrideIfEmpty = false)
    {
        if (!values.TryGetValue(settingName, out var value))
            return null;
        // All three calls pass true, so any row found is used whatever its OrgCode. The org match
        // below applies only when the flag is false and the rows span several orgs. A missing
        // setting yields null.
        if (orgCodes.Count == 1 | defaultOverrideIfEmpty)
            return value.SettingValue;
        if (value.OrgCode != orgCode)
            return null;
        return value.SettingValue;
    }
}
