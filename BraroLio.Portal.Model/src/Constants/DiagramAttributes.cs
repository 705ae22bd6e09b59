namespace BraroLio.Portal.Model.Constants;

/// <summary>
/// Contains constant attribute names used in diagram definitions for electricity market data.
/// </summary>
public class DiagramAttributes
{
    /// <summary>
    /// Nmi attribute constant.
    /// </summary>
    public const string Nmi = nameof(Nmi);

    /// <summary>
    /// FromDate attribute constant.
    /// </summary>
    public const string FromDate = nameof(FromDate);

    /// <summary>
    /// ToDate attribute constant.
    /// </summary>
    public const string ToDate = nameof(ToDate);

    /// <summary>
    /// Role attribute constant.
    /// </summary>
    public const string Role = nameof(Role);

    /// <summary>
    /// Party attribute constant.
    /// </summary>
    public const string Party = nameof(Party);

    /// <summary>
    /// FileName attribute constant.
    /// </summary>
    public const string FileName = nameof(FileName);

    /// <summary>
    /// Website attribute constant.
    /// </summary>
    public const string Website = nameof(Website);

    /// <summary>
    /// Faults attribute constant.
    /// </summary>
    public const string faults = nameof(faults);

    /// <summary>
    /// DLF attribute constant.
    /// </summary>
    public const string DLF = nameof(DLF);

    /// <summary>
    /// TNI attribute constant.
    /// </summary>
    public const string TNI = nameof(TNI);

    /// <summary>
    /// DLF value attribute constant.
    /// </summary>
    public const string DLFvalue = nameof(DLFvalue);

    /// <summary>
    /// Transmission value attribute constant.
    /// </summary>
    public const string TransmissionValue = nameof(TransmissionValue);

    /// <summary>
    /// Active attribute constant.
    /// </summary>
    public const string Active = nameof(Active);

    /// <summary>
    /// InActive attribute constant.
    /// </summary>
    public const string InActive = nameof(InActive);

    /// <summary>
    /// SerialNumber attribute constant.
    /// </summary>
    public const string SerialNumber = nameof(SerialNumber);

    /// <summary>
    /// RegisterId attribute constant.
    /// </summary>
    public const string RegisterId = nameof(RegisterId);

    /// <summary>
    /// NetworkTariffCode attribute constant.
    /// </summary>
    public const string NetworkTariffCode = nameof(NetworkTariffCode);

    /// <summary>
    /// NetworkAdditionalInformation attribute constant.
    /// </summary>
    public const string NetworkAdditionalInformation = nameof(NetworkAdditionalInformation);

    /// <summary>
    /// Multiplier attribute constant.
    /// </summary>
    public const string Multiplier = nameof(Multiplier);

    /// <summary>
    /// DialFormat attribute constant.
    /// </summary>
    public const string DialFormat = nameof(DialFormat);

    /// <summary>
    /// Suffix attribute constant.
    /// </summary>
    public const string Suffix = nameof(Suffix);

    /// <summary>
    /// ControlledLoad attribute constant.
    /// </summary>
    public const string ControlledLoad = nameof(ControlledLoad);

    /// <summary>
    /// Demand1 attribute constant.
    /// </summary>
    public const string Demand1 = nameof(Demand1);

    /// <summary>
    /// Demand2 attribute constant.
    /// </summary>
    public const string Demand2 = nameof(Demand2);

    /// <summary>
    /// Standing data meter register status attribute constant.
    /// </summary>
    public const string standingDataMeterRegisterStatus = nameof(standingDataMeterRegisterStatus);

    /// <summary>
    /// SequenceNumber attribute constant.
    /// </summary>
    public const string SequenceNumber = nameof(SequenceNumber);

    /// <summary>
    /// CreationDate attribute constant.
    /// </summary>
    public const string CreationDate = nameof(CreationDate);

    /// <summary>
    /// MaintenanceDate attribute constant.
    /// </summary>
    public const string MaintenanceDate = nameof(MaintenanceDate);

    /// <summary>
    /// HouseType attribute constant.
    /// </summary>
    public const string HouseType = nameof(HouseType);

    /// <summary>
    /// AvgDailyLoad attribute constant.
    /// </summary>
    public const string AvgDailyLoad = nameof(AvgDailyLoad);

    /// <summary>
    /// MeterType attribute constant.
    /// </summary>
    public const string MeterType = nameof(MeterType);

    /// <summary>
    /// ParticipantName attribute constant.
    /// </summary>
    public const string ParticipantName = nameof(ParticipantName);

    /// <summary>
    /// Tou attribute constant.
    /// </summary>
    public const string Tou = nameof(Tou);

    /// <summary>
    /// InstallationTypeCode attribute constant.
    /// </summary>
    public const string InstallationTypeCode = nameof(InstallationTypeCode);

    /// <summary>
    /// ConsumptionType attribute constant.
    /// </summary>
    public const string ConsumptionType = nameof(ConsumptionType);

    /// <summary>
    /// UnitsOfMeasure attribute constant.
    /// </summary>
    public const string UnitsOfMeasure = nameof(UnitsOfMeasure);

    /// <summary>
    /// EmbeddedNetworkIdentifier attribute constant.
    /// </summary>
    public const string EmbeddedNetworkIdentifier = nameof(EmbeddedNetworkIdentifier);
}
