using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Models.ExternalOrgs;

///<summary>
/// Allow us to unpack and handle CIS CSV meter data locally
/// It is a straightforward flattening of a database row from the CIS database
/// </summary>
public class CisMeterDataRecordDto
{
  public string SiteIdentifier { get; set; } = string.Empty;
  public string Channel { get; set; } = string.Empty;
  public string SerialNumber { get; set; } = string.Empty;
  public string RegisterId { get; set; } = string.Empty;

  public DateTime ReadDate { get; set; }
  public TimeSpan ReadTime { get; set; }
  /// <summary>
  /// Interval is not added here, so this is the start of the interval, not its end.
  /// </summary>
  public DateTime ReadingDateTime => ReadDate.Add(ReadTime);


  public decimal ReadValue { get; set; }
  public int ReadQuality { get; set; } // 0 for Actual but negative if modified
  public string Uom { get; set; } = string.Empty;
  public int DeviceNumber { get; set; }
  public int Interval { get; set; } // Read interval in minutes
  public int Direction { get; set; }
  public int ReadMethod { get; set; }  // 0 : Expected (consume), 1 : Meter Reading, 2 : Estimated, 3 : Tamper, 4 : Power Up, 5 : Forward Energy, 6 : Reverse Energy, 7 : Interpolated, 8 : Changed
  public int ReadReason { get; set; }  // 0 : Not in use, 1 : Audit, 2 : Compliance, 3 : Commissioning, 4 : Decommission, 5 : Estimated, 6 : Loss At Site, 7 : Scheduled, 8 : Special, 9 : Request, 10 : Move In/Out, 11 : Fault, 12 : Replace, 14 : Remove, 15 : Change, 16 : Add
  public decimal? IndexValue { get; set; }
  public int? IndexPrecision { get; set; }
  public int? IndexScale { get; set; }
  public DateTime? IndexReadingDateTime { get; set; }

  /// <summary>
  /// Decides whether the index reading belongs to this row. Both the index value and its time must
  /// be present, or nothing is output.
  /// </summary>
  public bool OutputIndexValues()
  {
    if (!IndexReadingDateTime.HasValue)
    {
      return false;
    }

    if (!IndexValue.HasValue)
    {
      return false;
    }

    // CIS gives us bad data with consumption reads
    if (ReadType == CisReadType.Consumption)
    {
      return true;
    }

    // The interval is [start, end). For example, a 30 minute read at 23:30 ends exactly at
    // midnight of the next day.
    var start = ReadDate.Add(ReadTime);
    var end = start.AddMinutes(Interval);

    // Scenario 1 - consumptions reported at the end of a previous day for the start of the current day
    if (IndexReadingDateTime.Value <= ReadDate.Date && start <= ReadDate.Date)
    {
      return true;
    }

    // Scenario 2 - consumptions reported at the end of the current day for the start of the next day
    if (IndexReadingDateTime.Value.Date >= ReadDate.Date.AddDays(1) && end == ReadDate.Date.AddDays(1))
    {
      return true;
    }

    // Scenario 3 - consumption that are reported in the middle of the interval
    if (IndexReadingDateTime >= start && IndexReadingDateTime < end)
    {
      return true;
    }

    return false;
  }

  public decimal? PrevIndexValue { get; set; }
  public DateTime? PrevIndexReadingDateTime { get; set; }
  public DateTime? FromReadDate { get; set; }
  public DateTime? ToReadDate { get; set; }
  public string ControlledLoad { get; set; } = string.Empty;

  // always 1 for interval meters, could be fractional for cumulative meters
  public decimal? Multiplier { get; set; }
  public string TimeOfDay { get; set; } = string.Empty;
  public string NetworkTariffCode { get; set; } = string.Empty;
  public string Status { get; set; } = string.Empty;

  public CisReadType ReadType { get; set; }
  /// <summary>
  /// Counts the days inclusively. A read from the 1st to the 3rd gives 3, and a same-day read gives
  /// 1. Returns null for interval reads, for missing dates and for reversed dates.
  /// </summary>
  public int? DaysBetweenReads()
  {
    return ReadType switch
    {
      CisReadType.Interval => null,
      _ => GetActualDays()
    };

    int? GetActualDays()
    {
      if (FromReadDate == null || ToReadDate == null)
      {
        return null;
      }

      if (FromReadDate.Value > ToReadDate.Value)
      {
        return null;
      }

      var d = ToReadDate.Value.Subtract(FromReadDate.Value).TotalDays;
      // The cast truncates, so any partial day left by time components is dropped before the 1 is
      // added.
      return 1 + (int)d;
    }
  }

  // this is the defined normalisation for consumption reads
  public decimal? AvgPerDay()
  {
    if (ReadValue == 0M)
    {
      return 0M;
    }

    var channel = ChannelType();
    if (channel is Enums.ChannelType.Energy or Enums.ChannelType.ReactiveEnergy 
        or Enums.ChannelType.ApparentEnergyExport or Enums.ChannelType.ApparentEnergyImport)
    {
      var days = DaysBetweenReads();
      // With a missing or invalid day count the result is null, and ActualReadValue then treats it
      // as 0.
      return days > 0 ? ReadValue / days.Value : null;
    }
    return ReadValue;
  }

  public decimal ActualReadValue => ReadType switch
  {
    CisReadType.Interval => ReadValue,
    _ => AvgPerDay() ?? 0M
  };

  /// <summary>
  /// Only the sign separates the values: positive Energy values count as export and negative ones
  /// as import. A value of exactly zero falls in neither.
  /// </summary>
  public decimal ExportValue => ActualReadValue is > 0 and var v && ChannelType() == Enums.ChannelType.Energy ? v : 0M;
  public decimal ImportValue => ActualReadValue is < 0 and var v && ChannelType() == Enums.ChannelType.Energy ? v : 0M;
  public decimal ExportReactiveValue => ActualReadValue is > 0 and var v && ChannelType() == Enums.ChannelType.ReactiveEnergy ? v : 0M;
  public decimal ImportReactiveValue => ActualReadValue is < 0 and var v && ChannelType() == Enums.ChannelType.ReactiveEnergy ? v : 0M;

  private static readonly char[] negativeControlLoadLeadingChars = ['N', 'n', 'F', 'f', '0','I', 'i', 'U', 'u', 'O', 'o'];
  private static readonly char[] positiveControlledLoadLeadingChars = ['Y', 'y', 'C', 'c', 'P', 'p', 'E', 'e', 'T', 't', 'H', 'h', 'Z', 'z', 'J', 'j', 'K', 'k', 'M', 'm', 'S', 's', '1', '2', '3', '4', '5', '6', '7', '8', '9'];
  /// <summary>
  /// Only the first character of ControlledLoad is checked. Characters outside both lists are
  /// treated as not controlled, as is an empty string.
  /// </summary>
  public bool IsControlledLoad() =>
    ControlledLoad switch
    {
      // CIS gives us ambiguous data with consumption reads
      null => false,
      [] => false,
      [var ch,..] when negativeControlLoadLeadingChars.Contains(ch) => false,
      [var ch,..] when positiveControlledLoadLeadingChars.Contains(ch) => true,
      _ => false
    };

  /// <summary>
  /// Flat is the default for non-interval reads. A controlled-load flag or a TimeOfDay containing
  /// CONTROL, CNTROL or HW gives Controlled. Interval reads are always UnKnown.
  /// </summary>
  public MeterTouCode NonIntervalTouCode()
  {
    return ReadType switch
    {
      CisReadType.Interval => MeterTouCode.UnKnown,
      _ => GetTouCode()
    };

    MeterTouCode GetTouCode()
    {
      if (IsControlledLoad())
      {
        return MeterTouCode.Controlled;
      }

      if (string.IsNullOrEmpty(TimeOfDay))
      {
        return MeterTouCode.Flat;
      }

      // This overwrites TimeOfDay on the object with its upper-case form, so calling this method
      // changes the record.
      TimeOfDay = TimeOfDay.ToUpper();
      if (TimeOfDay.Contains("CONTROL"))
      {
        return MeterTouCode.Controlled;
      }

      if (TimeOfDay.Contains("CNTROL"))
      {
        return MeterTouCode.Controlled;
      }

      if (TimeOfDay.Contains("HW"))
      {
        return MeterTouCode.Controlled;
      }

      return MeterTouCode.Flat;
    }
  }

  /// <summary>
  /// Interval reads are classified by the first letter of Channel. Other reads are classified by
  /// the unit of measure.
  /// </summary>
  public ChannelType ChannelType()
  {
    return ReadType switch
    {
      CisReadType.Interval => ChannelTypeCheckFirstLetter(),
      _ => ChannelTypeCheckUom()
    };

    ChannelType ChannelTypeCheckFirstLetter()
    {
      if (string.IsNullOrEmpty(Channel))
      {
        return Enums.ChannelType.OtherUnknown;
      }

      return Channel.ToUpper()[0] switch
      {
        'E' => Enums.ChannelType.Energy,
        'B' => Enums.ChannelType.Energy,
        'K' => Enums.ChannelType.ReactiveEnergy,
        'Q' => Enums.ChannelType.ReactiveEnergy,
        _ => Enums.ChannelType.OtherUnknown
      };
    }

    ChannelType ChannelTypeCheckUom()
    {
      return Uom.ToUpper() switch
      {
        "KWH" => Enums.ChannelType.Energy,
        "KW" => Enums.ChannelType.Power,
        "KVARH" => Enums.ChannelType.ReactiveEnergy,
        "KVA" => Enums.ChannelType.ApparentPower,
        "KVAR" => Enums.ChannelType.ReactivePower,
        "PF" => Enums.ChannelType.PowerFactor,
        "A" => Enums.ChannelType.Current,
        "V" => Enums.ChannelType.Voltage,
        "KA" => Enums.ChannelType.Current,
        "KV" => Enums.ChannelType.Voltage,
        _ => Enums.ChannelType.OtherUnknown
      };
    }
  }

  public MeterTouCode Tou { get; set; }

  public bool IsPeak => Tou == MeterTouCode.Peak;
  public bool IsOffpeak => Tou == MeterTouCode.OffPeak;
  public bool IsShoulder => Tou == MeterTouCode.Shoulder;
  /// <summary>
  /// UnKnown is counted as flat, so an interval read without a time-of-use code still contributes
  /// to FlatExport.
  /// </summary>
  public bool IsFlat => Tou is MeterTouCode.Flat or MeterTouCode.UnKnown;
  public decimal PeakExport => IsPeak ? ExportValue : 0M;
  public decimal OffPeakExport => IsOffpeak ? ExportValue : 0M;
  public decimal ShoulderExport => IsShoulder ? ExportValue : 0M;
  public decimal FlatExport => IsFlat ? ExportValue : 0M;
  /// <summary>
  /// This is independent of Tou, so a read can count in both ControlledLoadExport and one of the
  /// time-of-use buckets.
  /// </summary>
  public decimal ControlledLoadExport => IsControlledLoad() ? ExportValue : 0M;

  public int DataVersion { get; set; }
}
