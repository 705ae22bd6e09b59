using System;
using System.Linq.Expressions;

namespace BraroLio.Taldaza.SharedModel.Dto;

/// <summary>
/// One dated point comparing the billed value with the TALDAZA value; both default to zero.
/// </summary>
public class ReconciliationTimeSeriesDto 
{
    public DateTime Date { get; set; }
    public decimal BilledValue { get; set; } = 0;
    public decimal TaldazaValue { get; set; } = 0;
}
