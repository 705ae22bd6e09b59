namespace BraroLio.Portal.Client.Enums
{
    public enum AccessType
    {
        /// <summary>
        /// None access
        /// </summary>
        None,
        /// <summary>
        /// Full set of permissions - CRUD
        /// </summary>
        All,
        /// <summary>
        /// create, update, and delete permissions.
        /// </summary>
        CRUD,
        /// <summary>
        /// Differs from None in that data can be viewed; Custom means permissions are set
        /// individually.
        /// </summary>
        ReadOnly,
        Custom
    }
}
