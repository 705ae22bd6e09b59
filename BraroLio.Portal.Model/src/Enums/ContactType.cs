namespace BraroLio.Portal.Model.Enums
{
    /// <summary>
    /// Primary is 0 and later members count up: Billing is 4.
    /// </summary>
    public enum ContactType
    {
        Primary = 0,
        Secondary,
        SiteContact,
        LifeSupport,
        Billing,

        // The name a caller uses for Primary.
        PrimaryContact = Primary,
    }
}
