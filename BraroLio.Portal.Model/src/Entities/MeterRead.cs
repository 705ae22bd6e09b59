/*
 * One meter reading for an account and site: channel, serial number, register, date and time,
 * value, quality, unit, method, reason and time of use. Optional index fields hold the current and
 * previous register values with their read times. ReadType is kept as an int and also exposed as
 * an enum.
 */
using System;

namespace BraroLio.Portal.Model.Entities;

public class MeterRead
{


    /// <summary>
    /// A plain cast with no range check, so an int that matches no named member still comes back as
    /// an unnamed enum value.
    /// </summary>
    public MeterRead_ReadType ReadTypeEnum => (MeterRead_ReadType)ReadType;

    public int AccountId { get; set; }

    public int? DataVersion { get; set; }

    public string SiteCode { get; set; } = null!;

    public string Channel { get; set; } = null!;

    public int ChannelType { get; set; }

    public string SerialNumber { get; set; } = null!;

    public string RegisterId { get; set; } = null!;

    public DateTime ReadDate { get; set; }

    /// <summary>
    /// The date and the time of day are split across ReadDate and this TimeOnly field.
    /// </summary>
    public TimeOnly ReadTime { get; set; }

    public int ReadType { get; set; }

    public int Interval { get; set; }

    public decimal ReadValue { get; set; }

    public int ReadQuality { get; set; }

    public string Uom { get; set; } = null!;

    public int ReadMethod { get; set; }

    public int ReadReason { get; set; }

    public int Tou { get; set; }

    /// <summary>
    /// Index, scale, precision and the previous index are all nullable, so readings without
    /// register values leave them unset.
    /// </summary>
    public decimal? Index { get; set; }

    public int? IndexScale { get; set; }

    public int? IndexPrecision { get; set; }

    public DateTime? IndexReadingDateTime { get; set; }

    public decimal? PrevIndexValue { get; set; }

    public DateTime? PrevIndexReadingDateTime { get; set; }

    public DateTime? FromReadDate { get; set; }

    public DateTime? ToReadDate { get; set; }

    public decimal? TotalReadValue { get; set; }

    public string? Tariff { get; set; }
}
