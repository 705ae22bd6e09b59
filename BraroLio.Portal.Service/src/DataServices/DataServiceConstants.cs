namespace BraroLio.Portal.Service.DataServices;

public static class DataServiceConstants
{
    /// <summary>
    /// Time zone names a data request may ask for (the names the data-service screen offers);
    /// readings are converted to one of these in the SQL text.
    /// </summary>
    public static readonly string[] ValidTimeZones =
    {
        "E. Australia Standard Time",
        "AUS Eastern Standard Time",
        "UTC",
        "Greenwich Standard Time",
        "Cen. Australia Standard Time",
        "AUS Central Standard Time",
        "West Pacific Standard Time",
        "Tasmania Standard Time"
    };
}
