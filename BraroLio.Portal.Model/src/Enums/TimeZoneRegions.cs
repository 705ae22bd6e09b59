namespace BraroLio.Portal.Model.Enums
{
    /// <summary>
    /// Starts at 1, so a default zero matches no region.
    /// </summary>
    public enum TimeZoneRegions
    {
        AEST = 1,
        ACST = 2,
        AWST = 3,
        AEDT = 4,
        ACDT = 5,
        ATST = 6,
        Australia = 7,

        // The states, by the time zone each keeps.
        NT = ACST,
        SA = ACDT,
        NSW = AEDT,
        QLD = AEST,
        WA = AWST,
        TAS = ATST,
    }
}
