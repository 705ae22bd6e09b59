namespace BraroLio.Portal.Client.Enums
{
    /// <summary>
    /// User profile fields that can be shown or edited.
    /// </summary>
    public enum PersonalDetails
    {
        /// <summary>
        /// First name
        /// </summary>
        GivenName,
        /// <summary>
        /// Last name
        /// </summary>
        FamilyName,
        /// <summary>
        /// user name
        /// </summary>
        UserName,
        /// <summary>
        /// Underlying values follow declaration order, so insert new members at the end.
        /// </summary>
        Email,
        Mobile,
        Image
    }
}
