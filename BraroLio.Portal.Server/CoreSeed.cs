using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Service;

namespace BraroLio.Portal.Server;

/// <summary>
/// Seeds what the portal needs before anyone signs in, from the "Seed" settings: the setting groups
/// (one row per enum member, as OrgSetting's foreign keys ask), the progressive-purchasing status lookups, the system login that seeded settings
/// are recorded against, the orgs (the "core" org is the portal's own, IsPortalCore), the label entity types
/// and resources named in "LabelEntityTypes" and "Resources", and the orgs' OrgSettings. Rows that exist already are left as they are.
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
        // The progressive-purchasing lookups (one row per enum value), as the nominations' and PP groups' (trader,
        // customer ...) foreign keys ask; the product/agreement statuses follow below.
        foreach (var type in Enum.GetValues<GroupTypeEnum>())
            if (!repo.Set<GroupType>().Any(x => x.GroupTypeId == type))
                repo.Add(new GroupType { GroupTypeId = type, Name = type.ToString() });
        foreach (var status in Enum.GetValues<NominationStatusEnum>().Distinct())
            if (!repo.Set<NominationStatus>().Any(x => x.NominationStatusId == status))
                repo.Add(new NominationStatus { NominationStatusId = status, NominationStatusName = status.ToString() });
        foreach (var status in Enum.GetValues<NominationLockedStatusEnum>().Distinct())
            if (!repo.Set<NominationLockedStatus>().Any(x => x.Id == status))
                repo.Add(new NominationLockedStatus { Id = status, Name = status.ToString() });
        // The lookup rows the alerts' and the event log's foreign keys ask for, one per enum member.
        foreach (var type in Enum.GetValues<AlertTypeEnum>())
            if (!repo.Set<AlertType>().Any(x => x.AlertTypeId == type))
                repo.Add(new AlertType { AlertTypeId = type, Name = type.ToString() });
        foreach (var type in Enum.GetValues<AlertConditionTypeEnum>())
            if (!repo.Set<AlertConditionType>().Any(x => x.AlertConditionTypeId == type))
                repo.Add(new AlertConditionType { AlertConditionTypeId = type, Name = type.ToString() });
        foreach (var type in Enum.GetValues<DeliveryMethodTypeEnum>())
            if (!repo.Set<DeliveryMethodType>().Any(x => x.DeliveryMethodTypeId == type))
                repo.Add(new DeliveryMethodType { DeliveryMethodTypeId = type, Name = type.ToString() });
        foreach (var type in Enum.GetValues<EventLogTypeEnum>())
            if (!repo.Set<EventLogType>().Any(x => x.EventLogTypeId == type))
                repo.Add(new EventLogType { EventLogTypeId = type, EventLogTypeName = type.ToString() });
        // The progressive-purchasing statuses (products' and periods' foreign keys), one row per enum value.
        foreach (var status in Enum.GetValues<PPStatusEnum>().Distinct())
            if (!repo.Set<PPStatus>().Any(x => x.StatusId == status))
                repo.Add(new PPStatus { StatusId = status, StatusDescription = status.ToString() });

        // The resources the routes' permissions name (Seed:Resources); each one's parent is the one
        // named by its path less the last segment ("/org" for "/org/user").
        var resources = repo.Set<Resource>();
        foreach (var name in (seed.GetSection("Resources").Get<string[]>() ?? []).OrderBy(x => x.Length))
        {
            if (resources.Any(x => x.ResourceName == name)) continue;
            var parentName = name[..name.LastIndexOf('/')];
            resources.Add(new Resource
            {
                ResourceName = name,
                ParentResource = resources.Local.FirstOrDefault(x => x.ResourceName == parentName)
                                 ?? resources.FirstOrDefault(x => x.ResourceName == parentName),
            });
        }

        // The entity types labels are made for.
        foreach (var type in seed.GetSection("LabelEntityTypes").Get<string[]>() ?? [])
            if (!repo.LabelEntityTypes.Items.Any(x => x.LabelEntityTypeName == type))
                repo.LabelEntityTypes.Add(new LabelEntityType { LabelEntityTypeName = type });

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
