namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// The detail view of an org, with the same three fields as OrgItemDto but without its equality
    /// or conversion members.
    /// </summary>
    public class OrgDataDto
    {
        /// <summary>
        /// The org identifier in the database
        /// </summary>
        public int OrgId { get; set; }

        /// <summary>
        /// Organisation code. This is a unique code that will also be used
        /// to bill. Typically the code is a unique agreed code.
        /// </summary>
        public string OrgCode { get; set; } = string.Empty;

        /// <summary>
        /// Organaisation name.
        /// </summary>
        public string OrgName { get; set; } = string.Empty;
    }
}
