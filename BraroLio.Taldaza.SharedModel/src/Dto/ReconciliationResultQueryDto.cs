/*
 * Extends the shared query request with reconciliation filters: issue and due date, distributor,
 * reconciled and dispute state, minimum difference, period range, method and MDP flag. The
 * nullable filters start unset.
 */
using System;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class ReconciliationResultQueryDto : QueryRequest
{
   public DateOnly? IssueDate { get; set; }
    public DateOnly? DueDate { get; set; }
    public string DistributorCode { get; set; } = string.Empty;
    public bool? IsReconciled { get; set; }
    public bool? IsDispute {  get; set; }
    public decimal? DiffGreaterThan { get; set; }
    public DateTime? PeriodStartDate { get; set; }
    public DateTime? PeriodToDate { get; set; }
    public eReconciliationMethod? ReconMethod { get; set; }
    public bool? IsMdp { get; set; }
}
