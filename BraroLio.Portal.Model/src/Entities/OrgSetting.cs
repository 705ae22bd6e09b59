/*
 * Maps one named setting value for an org to the OrgSettings table. Each setting is tied to a
 * required setting group, an optional sub-group and the login that last changed it. The group and
 * sub-group keys are enum-typed, so their numeric values must match rows in SettingGroups and
 * SettingSubGroups.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;


[Table("OrgSettings")]
public class OrgSetting
{

    [Key]
    [Column("OrgSettingId")]
    public int OrgSettingId { get; set; }

    public string? SettingName { get; set; }

    public string? SettingValue { get; set; }

    public int OrgId { get; set; }
    [ForeignKey(nameof(OrgId))]
    public virtual Org Org { get; set; } = null!;


    // group
    [Column("SettingGroupId")]
    public SettingGroupType SettingGroupId { get; set; }
    [ForeignKey(nameof(SettingGroupId))]
    public virtual SettingGroup SettingGroup { get; set; } = null!;


    // sub-group
    public SettingSubGroupType? SettingSubGroupId { get; set; }

    /// <summary>
    /// A null SettingSubGroupId leaves this navigation null, and the setting then belongs to its
    /// group only.
    /// </summary>
    [ForeignKey(nameof(SettingSubGroupId))]
    public virtual SettingSubGroup? SettingSubGroup { get; set; }


    public int UpdatedById { get; set; }
    [ForeignKey(nameof(UpdatedById))]
    public virtual Login UpdatedBy { get; set; } = null!;


    public DateTime UpdatedAt { get; set; }




}
