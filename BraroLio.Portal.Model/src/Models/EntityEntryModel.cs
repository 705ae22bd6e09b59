namespace BraroLio.Portal.Model.Models
{
    /// <summary>
    /// Data transfer object for Entity object
    /// </summary>
    public class EntityEntryModel
    {
        /// <summary>
        /// Unique token identifier for entity
        /// </summary>
        public string? EntityName { get; set; }

        /// <summary>
        /// Action performed by authenticated user of the system
        /// </summary>
        public string? Action { get; set; }

        /// <summary>
        /// Hold the property name that was updated/created/deleted
        /// </summary>
        public string? Properties { get; set; }

        /// <summary>
        /// Who triggered the action
        /// </summary>
        public string? CreatedBy { get; set; }
    }
}
