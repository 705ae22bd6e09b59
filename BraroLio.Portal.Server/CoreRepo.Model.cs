using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Service;

/// <summary>
/// What the entities do not say themselves: keys not named by convention, and navigations that pair
/// more than one way. Those follow the entities' own naming: a reference "XNavigation" (or "X") has
/// the foreign key "X" (or "XId") and the inverse collection "{Entity}{Reference}s" on the other side.
/// </summary>
public partial class CoreRepo
{
    private static void MapModel(ModelBuilder b)
    {
        b.Entity<AccountChildConnectionMapping>().HasKey(x => x.AccountChildSiteMappingId);
        b.Entity<AccountMeterDataMetric>().HasKey(x => x.AccountMeterDataMonthlyMetricId);
        b.Entity<EventLog>().HasKey(x => x.EventId);
        b.Entity<FileRequestDownload>().HasKey(x => x.FileRequestId);
        b.Entity<LabelEntityType>().HasKey(x => x.LabelEntityTypeName);
        b.Entity<OrgResource>().HasKey(x => new { x.OrgId, x.ResourceId });
        b.Entity<PortalFile>().HasKey(x => x.FileId);
        b.Entity<UserAccount>().HasKey(x => x.UserrAccountId);
        // Meter reads are written by the meter data loads, not by the portal: read-only here.
        b.Entity<MeterRead>().HasNoKey();
        b.Entity<MeterReadVersion>().HasNoKey();

        var types = b.Model.GetEntityTypes().Select(e => e.ClrType).ToHashSet();
        foreach (var type in types)
        {
            var references = Navigations(type, types, collection: false);
            foreach (var group in references.GroupBy(p => p.PropertyType))
            {
                var inverses = Navigations(group.Key, types, collection: true)
                    .Where(p => p.PropertyType.GetGenericArguments()[0] == type).ToList();
                if (group.Count() < 2 && inverses.Count < 2)
                    continue;
                foreach (var reference in group)
                {
                    var foreignKey = reference.Name.EndsWith("Navigation") ? reference.Name[..^"Navigation".Length] : reference.Name + "Id";
                    if (type.GetProperty(foreignKey) is null)
                        continue;
                    var inverse = inverses.FirstOrDefault(p => p.Name.StartsWith(type.Name + reference.Name));
                    b.Entity(type).HasOne(group.Key, reference.Name).WithMany(inverse?.Name).HasForeignKey(foreignKey);
                }
            }
        }
    }

    private static IEnumerable<PropertyInfo> Navigations(Type type, HashSet<Type> entityTypes, bool collection) =>
        type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.GetCustomAttribute<NotMappedAttribute>() is null
                        && p.GetCustomAttribute<InversePropertyAttribute>() is null
                        && (collection
                            ? p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ICollection<>)
                              && entityTypes.Contains(p.PropertyType.GetGenericArguments()[0])
                            : entityTypes.Contains(p.PropertyType)));
}
