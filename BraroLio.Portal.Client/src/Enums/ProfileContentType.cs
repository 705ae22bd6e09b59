namespace BraroLio.Portal.Client.Enums
{
    /// <summary>
    /// Portal, user profile content type. 
    /// </summary>
    public enum ProfileContentType
    {
        /// <summary>
        /// Which profile view a page renders.
        /// </summary>
        User,
        Login,
        MyProfile
    }
}
