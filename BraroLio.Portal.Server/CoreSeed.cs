using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Constants;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Service;

namespace BraroLio.Portal.Server;

/// <summary>
/// Seeds what the portal needs before anyone signs in, from the "Seed" settings: the setting groups
/// (one row per enum member, as OrgSetting's foreign keys ask), the system login that seeded settings
/// are recorded against, the orgs (the "core" org is the portal's own, IsPortalCore) and their
/// OrgSettings. Rows that exist already are left as they are.
/// </summary>
public static class CoreSeed
{
    public static void Apply(CoreRepo repo, IConfigurationSection seed)
    {
        foreach (var group in Enum.GetValues<SettingGroupType>())
            if (!repo.Set<SettingGroup>().Any(x => x.SettingGroupId == group))
                repo.Add(new SettingGroup { SettingGroupId = group, SettingGroupName = group.ToString() });
        foreach (var subGroup in Enum.GetValues<SettingSubGroupType>())
            if (!repo.Set<SettingSubGroup>().Any(x => x.SettingSubGroupId == subGroup))
                repo.Add(new SettingSubGroup { SettingSubGroupId = subGroup, SettingSubGroupName = subGroup.ToString() });
        // The event log types, one row per enum member as EventLog's foreign key asks.
        foreach (var type in Enum.GetValues<EventLogTypeEnum>())
            if (!repo.Set<EventLogType>().Any(x => x.EventLogTypeId == type))
                repo.Add(new EventLogType { EventLogTypeId = type, EventLogTypeName = type.ToString() });
        // The progressive-purchasing statuses (products' and periods' foreign keys), one row per enum value.
        foreach (var status in Enum.GetValues<PPStatusEnum>().Distinct())
            if (!repo.Set<PPStatus>().Any(x => x.StatusId == status))
                repo.Add(new PPStatus { StatusId = status, StatusDescription = status.ToString() });

        var loginSeed = seed.GetSection("Login");
        var login = repo.Logins.Items.FirstOrDefault(x => x.UserIdentifier == loginSeed["UserIdentifier"]);
        if (login is null)
        {
            login = new Login
            {
                UserIdentifier = loginSeed["UserIdentifier"]!,
                UserName = loginSeed["UserName"] ?? string.Empty,
                Email = loginSeed["Email"] ?? string.Empty,
                Name = loginSeed["Name"] ?? string.Empty,
                Status = LoginStatus.Active,
                LastLogin = DateTime.UtcNow,
            };
            repo.Logins.Add(login);
        }

        foreach (var orgSeed in seed.GetSection("Orgs").GetChildren())
        {
            var code = orgSeed["OrgCode"]!;
            if (!repo.Orgs.Items.Any(x => x.OrgCode == code))
                repo.Orgs.Add(new Org
                {
                    OrgCode = code,
                    OrgName = orgSeed["OrgName"] ?? code,
                    IsPortalCore = orgSeed.GetValue<bool>("IsPortalCore"),
                    MasterDb = string.Empty,
                    ServiceCode = string.Empty,
                    OrgDb = string.Empty,
                });
        }

        // The resources the code names (012's ResourceName), each under the longest other one its path extends;
        // kept in lower case, as the security service looks them up.
        var resources = repo.Resources.Items.ToDictionary(x => x.ResourceName);
        foreach (var name in typeof(ResourceName).GetNestedTypes().SelectMany(x => x.GetFields()).Where(x => x.IsLiteral)
                     .Select(x => ((string)x.GetRawConstantValue()!).ToLowerInvariant()).Distinct().OrderBy(x => x.Length))
            if (!resources.ContainsKey(name))
                resources[name] = repo.Resources.Add(new Resource
                {
                    ResourceName = name,
                    ParentResource = resources.Values.Where(x => name.StartsWith(x.ResourceName + "/")).MaxBy(x => x.ResourceName.Length),
                });
        repo.SaveChanges();

        foreach (var setting in seed.GetSection("OrgSettings").GetChildren())
        {
            var org = repo.Orgs.Items.First(x => x.OrgCode == setting["OrgCode"]);
            var group = setting.GetValue<SettingGroupType>("SettingGroup");
            var subGroup = setting.GetValue<SettingSubGroupType?>("SettingSubGroup");
            var name = setting["SettingName"];
            if (repo.OrgSettings.Items.Any(x => x.OrgId == org.OrgId && x.SettingGroupId == group
                                                && x.SettingSubGroupId == subGroup && x.SettingName == name))
                continue;
            repo.OrgSettings.Add(new OrgSetting
            {
                OrgId = org.OrgId,
                SettingGroupId = group,
                SettingSubGroupId = subGroup,
                SettingName = name,
                SettingValue = setting["SettingValue"],
                UpdatedById = login.LoginId,
                UpdatedAt = DateTime.UtcNow,
            });
        }
        repo.SaveChanges();
    }
}
