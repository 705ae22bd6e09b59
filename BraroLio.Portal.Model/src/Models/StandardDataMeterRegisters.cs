/*
 * Holds the standing data for one meter register: its identifiers, network tariff, unit and
 * time-of-day details, plus separate date ranges for the register and for its data stream.
 */
namespace BraroLio.Portal.Model.Models;

public class StandardDataMeterRegisters
{
    public string Suffix { get; set; } = string.Empty;

    public string Nmi { get; set; } = string.Empty;

    public string NetworkCode { get; set; } = string.Empty;

    public string NetworkTariffCodeDescription { get; set; } = string.Empty;

    public string NetworkTariffCode { get; set; } = string.Empty;

    public string SerialNumber { get; set; } = string.Empty;

    public string RegisterId { get; set; } = string.Empty;

    public string UnitOfMeasure { get; set; } = string.Empty;

    public string TimeOfDay { get; set; } = string.Empty;

    public string Status { get; set; } = string.Empty;

    public string StandingDataMetersSuffix { get; set; } = string.Empty;

    public string ControlledLoad { get; set; } = string.Empty;

    public string ConsumptionType { get; set; } = string.Empty;

    public string InstallationTypeCode { get; set; } = string.Empty;

    /// <summary>
    /// Left null unless set, unlike the string fields, which all start empty.
    /// </summary>
    public int? AveragedDailyLoad { get; set; } = null;

    public DateTime FromDate { get; set; }

    /// <summary>
    /// Assigning default gives DateTime.MinValue, the same value FromDate holds when neither is
    /// set.
    /// </summary>
    public DateTime ToDate { get; set; } = default;

    public bool Active { get; set; }

    public DateTime StandingDataDataStreamFromDate { get; set; }

    public DateTime StandingDataDataStreamToDate { get; set; }
}
