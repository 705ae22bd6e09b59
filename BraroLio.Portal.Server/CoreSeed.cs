using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Service;

namespace BraroLio.Portal.Server;

/// <summary>
/// Seeds what the portal needs before anyone signs in, from the "Seed" settings: the lookups (one row per
/// enum value, as the foreign keys ask), the system login that seeded settings are recorded against, the orgs (the "core" org is the portal's own, IsPortalCore), the label entity types
/// and resources named in "LabelEntityTypes" and "Resources", the orgs' OrgSettings, and an org's resources turned on. Rows that exist already are left as they are.
/// </summary>
public static class CoreSeed
{
    public static void Apply(CoreRepo repo, IConfigurationSection seed)
    {
        // The lookups the foreign keys ask for: the setting groups, the progressive-purchasing lookups (PP groups'
        // types: trader, customer ...; nomination and lock statuses; products' and periods' statuses), the alerts'
        // and the event log's types.
        Lookup(repo, x => x.SettingGroupId, (SettingGroupType v) => new SettingGroup { SettingGroupId = v, SettingGroupName = v.ToString() });
        Lookup(repo, x => x.SettingSubGroupId, (SettingSubGroupType v) => new SettingSubGroup { SettingSubGroupId = v, SettingSubGroupName = v.ToString() });
        Lookup(repo, x => x.GroupTypeId, (GroupTypeEnum v) => new GroupType { GroupTypeId = v, Name = v.ToString() });
        Lookup(repo, x => x.NominationStatusId, (NominationStatusEnum v) => new NominationStatus { NominationStatusId = v, NominationStatusName = v.ToString() });
        Lookup(repo, x => x.Id, (NominationLockedStatusEnum v) => new NominationLockedStatus { Id = v, Name = v.ToString() });
        Lookup(repo, x => x.StatusId, (PPStatusEnum v) => new PPStatus { StatusId = v, StatusDescription = v.ToString() });
        Lookup(repo, x => x.AlertTypeId, (AlertTypeEnum v) => new AlertType { AlertTypeId = v, Name = v.ToString() });
        Lookup(repo, x => x.AlertConditionTypeId, (AlertConditionTypeEnum v) => new AlertConditionType { AlertConditionTypeId = v, Name = v.ToString() });
        Lookup(repo, x => x.DeliveryMethodTypeId, (DeliveryMethodTypeEnum v) => new DeliveryMethodType { DeliveryMethodTypeId = v, Name = v.ToString() });
        Lookup(repo, x => x.EventLogTypeId, (EventLogTypeEnum v) => new EventLogType { EventLogTypeId = v, EventLogTypeName = v.ToString() });

        // The resources the routes' permissions name (Seed:Resources); each one's parent is the one
        // named by its path less the last segment ("/org" for "/org/user").
        var resources = repo.Set<Resource>();
        var seedResources = seed.GetSection("Resources").Get<string[]>() ?? [];
        foreach (var name in seedResources.OrderBy(x => x.Length))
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

        // An org seeded with "ResourcesActive" has the seeded /org resources turned on, as a portal admin does
        // on its Resources screen (members are checked against its active resources only); rows that exist stay.
        foreach (var orgSeed in seed.GetSection("Orgs").GetChildren().Where(x => x.GetValue<bool>("ResourcesActive")))
        {
            var org = repo.Orgs.Items.First(x => x.OrgCode == orgSeed["OrgCode"]);
            var present = repo.OrgResources.Items.Where(o => o.OrgId == org.OrgId).Select(o => o.ResourceId).ToList();
            foreach (var id in resources.Where(r => r.ResourceName.StartsWith("/org") && seedResources.Contains(r.ResourceName))
                         .Select(r => r.ResourceId).ToList().Except(present))
                repo.OrgResources.Add(new OrgResource { OrgId = org.OrgId, ResourceId = id, IsActive = true });
        }
        repo.SaveChanges();
    }

    /// <summary>One lookup row per enum value (aliases once) that has none yet.</summary>
    private static void Lookup<TRow, TEnum>(CoreRepo repo, Expression<Func<TRow, TEnum>> id, Func<TEnum, TRow> row)
        where TRow : class where TEnum : struct, Enum
    {
        var present = repo.Set<TRow>().Select(id).ToList();
        foreach (var value in Enum.GetValues<TEnum>().Distinct().Except(present))
            repo.Add(row(value));
    }
}
