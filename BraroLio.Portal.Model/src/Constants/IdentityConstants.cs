namespace BraroLio.Portal.Model.Constants;

/// <summary>
/// Holds identity-related names that are compared as plain strings.
/// </summary>
public class IdentityConstants
{
    /// <summary>
    /// Role names must match the stored role names exactly, including case.
    /// </summary>
    public static class RoleName
    {
        /// <summary>
        /// This value is the literal "AlsalioAdmin".
        /// </summary>
        public const string AlsalioAdmin = "AlsalioAdmin";
    }
}
