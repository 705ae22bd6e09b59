/*
 * One metric value for an account. Each row holds a metric name, a category date, an optional
 * series label and a decimal value, plus a last-updated timestamp.
 */
using System;

namespace BraroLio.Portal.Model.Entities;

public class AccountMeterDataMetric
{
    public int AccountMeterDataMonthlyMetricId { get; set; }

    public int AccountId { get; set; }

    public string Metric { get; set; } = null!;

    public DateTime CategoryDateTime { get; set; }

    public string? Series { get; set; }

    public decimal SeriesValue { get; set; }

    public DateTime LastUpdated { get; set; }

    public virtual Account Account { get; set; } = null!;
}
