/*
 * Adds a date range and a distributor to the query request; the end date defaults to the local
 * time when the object is created.
 */
using System;
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class ReconciliationTimeSeriesQueryDto : QueryRequest
{
    public DateTime? FromDate { get; set; }
    public string Distributor { get; set; } = string.Empty;
    public DateTime? ToDate { get; set; } = DateTime.Now;

}
