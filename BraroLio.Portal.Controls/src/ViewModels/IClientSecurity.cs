namespace BraroLio.Portal.Controls.ViewModels
{
    /// <summary>
    /// Login state and organisation context of the current user for the portal UI.
    /// </summary>
    public interface IClientSecurity
    {
        /// <summary>
        /// Display name on login
        /// </summary>
        string LoginDisplayName { get; }

        /// <summary>
        /// User Image
        /// </summary>
        Uri UserImage { get; }

        /// <summary>
        /// Is valid authenticated user
        /// </summary>
        bool IsAuthenticated { get; }

        /// <summary>
        /// Is User logged in
        /// </summary>
        bool IsLoggedIn { get; }

        /// <summary>
        /// IS Valid Org
        /// </summary>
        bool IsValidOrg { get; }

        /// <summary>
        /// Get org which user is valid
        /// </summary>
        List<string> AlternativeOrgs { get; }

        /// <summary>
        /// Get logged in org
        /// </summary>
        string CurrentOrg { get; }
    }
}
