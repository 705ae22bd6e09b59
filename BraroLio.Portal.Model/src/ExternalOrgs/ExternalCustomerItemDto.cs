namespace BraroLio.Portal.Model.ExternalOrgs
{
    /// <summary>
    /// External Customer Item
    /// </summary>
    public class ExternalCustomerItemDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public int CustomerId { get; set; }

        /// <summary>
        /// Code and name may be null. CustomerId is the only non-nullable field.
        /// </summary>
        public string? CustomerCode { get; set; }

        public string? CustomerName { get; set; }
    }
}
