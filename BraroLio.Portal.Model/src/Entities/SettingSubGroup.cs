/*
 * Maps the SettingSubGroups lookup table, keyed by the SettingSubGroupType enum value, with names
 * of up to 50 characters and no unique index.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;


[Table("SettingSubGroups")]
public class SettingSubGroup
{

    [Key]
    [Column("SettingSubGroupId")]
    public SettingSubGroupType SettingSubGroupId { get; set; }

    [StringLength(50)]
    public string? SettingSubGroupName { get; set; }




}
