/*
 * One version of a day's readings for an account and site. It holds totals for export, import,
 * peak, off-peak, shoulder, flat and controlled load, the peak kW and kVA values, and the data
 * version and quality they came from.
 */
using System;

namespace BraroLio.Portal.Model.Entities;

public class MeterReadVersion
{
    public int AccountId { get; set; }

    public DateTime ReadDate { get; set; }

    public int DataVersion { get; set; }

    public int ReadQuality { get; set; }

    public DateTime ReadingTimeStampUtc { get; set; }

    public decimal Export { get; set; }

    public decimal Import { get; set; }

    public decimal Peak { get; set; }

    public decimal OffPeak { get; set; }

    public decimal Shoulder { get; set; }

    public decimal Flat { get; set; }

    public decimal ControlledLoad { get; set; }

    public decimal MaxKw { get; set; }

    public decimal MaxKVA { get; set; }

    public int Interval { get; set; }

    public int ReadType { get; set; }

    public string SiteCode { get; set; } = null!;
}
