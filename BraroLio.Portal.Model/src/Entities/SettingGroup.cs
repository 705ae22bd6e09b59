/*
 * Maps the SettingGroups lookup table, keyed by the SettingGroupType enum value. Names are up to
 * 50 characters and are kept distinct across rows by a unique index.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

[Table("SettingGroups")]
[Index(nameof(SettingGroupName), Name = "UQ_SettingGroups_SettingGroupName", IsUnique = true)]
public class SettingGroup
{
    [Key]
    [Column("SettingGroupId")]
    public SettingGroupType SettingGroupId { get; set; }

    [StringLength(50)]
    public string? SettingGroupName { get; set; }


}
