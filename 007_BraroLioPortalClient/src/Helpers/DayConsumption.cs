namespace BraroLio.Portal.Client.Helpers
{
    /// <summary>
    /// One day's consumption read from a meter-data frame row (day, consumption), the
    /// counterpart of DayGeneration.
    /// </summary>
    public record DayConsumption(DateTime day, double consumption);
}
