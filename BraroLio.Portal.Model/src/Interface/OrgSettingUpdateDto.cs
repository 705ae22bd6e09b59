using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// A request to write a setting for OrgId. The group and name pick the setting, and the value
    /// replaces the stored string.
    /// </summary>
    public class OrgSettingUpdateDto
    {
        /// <summary>
        /// Says which org the setting is written for.
        /// </summary>
        public int OrgId { get; set; }

        /// <summary>
        /// The setting group type.
        /// </summary>
        public SettingGroupType SettingGroup { get; set; }

        /// <summary>
        /// An optional name of a sub group type if the setting group type is subgrouped.
        /// </summary>
        public string? SettingSubGroupType { get; set; } = null;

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
