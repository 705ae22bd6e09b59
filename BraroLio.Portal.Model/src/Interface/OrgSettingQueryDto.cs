using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Request sent by a client to list org settings. Data can only be filtered for the
    /// session org.
    /// </summary>
    public class OrgSettingQueryDto : QueryRequest
    {
        /// <summary>
        /// The organisation name. If set, the organisation must be 1 or higher in the organisation hierarchy of the session org.
        /// </summary>
        public string? OrgCode { get; set; }

        /// <summary>
        /// Filter for a specific setting group type.
        /// </summary>
        public SettingGroupType? SettingGroup { get; set; }

        /// <summary>
        /// Filter for a specific setting name.
        /// </summary>
        public string? SettingName { get; set; }

        /// <summary>
        /// Filter for sub group types if setup
        /// </summary>
        public SettingSubGroupType? SettingSubGroup { get; set; }
    }
}
