using System;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// A list entry for one setting of an org. A setting is identified by its group, its optional
    /// subgroup and its name, and its value is always held as a string, so callers parse it
    /// themselves.
    /// </summary>
    public class OrgSettingItemDto
    {
        /// <summary>
        /// The org setiting identifier in the database
        /// </summary>
        public int OrgSettingId { get; set; }

        /// <summary>
        /// The database entity representing the org identifyer.
        /// </summary>
        public int OrgId { get; set; }

        /// <summary>
        /// Organisation code. This is a unique code that will also be used
        /// to bill. Typically the code is a unique agreed code.
        /// </summary>
        public string? OrgCode { get; set; } 

        /// <summary>
        /// Flags the org as a core org, i.e. one associated with a customer group
        /// </summary>
        public bool IsCoreOrg { get; set; }


        /// <summary>
        /// The setting group the setting name belongs to.
        /// </summary>
        public SettingGroupType SettingGroup { get; set; }

        /// <summary>
        /// An optional sub group type if the setting group type is subtyped.
        /// </summary>
        public SettingSubGroupType? SettingSubGroup { get; set; }


        /// <summary>
        /// The name o the setting, usually defined as a constant.
        /// </summary>
        public string SettingName { get; set; } = string.Empty;

        /// <summary>
        /// The value of the setting as a string.
        /// </summary>
        public string SettingValue { get; set; } = string.Empty;
    }
}
