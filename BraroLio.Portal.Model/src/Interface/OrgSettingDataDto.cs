namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// The detail view of one setting, holding only its id, name and string value. The org and
    /// group are not included.
    /// </summary>
    public class OrgSettingDataDto
    {
        /// <summary>
        /// The org setiting identifier in the database.
        /// </summary>
        public int OrgSettingId { get; set; }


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
