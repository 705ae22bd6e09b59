/*
 * Adds contract filter fields to QueryRequest; every filter is nullable, so a request can set any
 * subset of them, including the PpContractStartDate and PpContractEndDate bounds.
 */
using BraroLio.Common.Models;

namespace BraroLio.Settlements.FrontEnd.SharedModel;

public class ContractQueryDto : QueryRequest
{
    public string? ContractName { get; set; }

    public string? Region { get; set; }

    public string? GlAccountCode { get; set; }

    public string? MeterType { get; set; }

    public string? Profile { get; set; }

    public string? ExternalMarginRateCard { get; set; }

    public string? ExternalRetailRateCard { get; set; }

    public string? ExternalRetailProduct { get; set; }

    public DateTime? PpContractStartDate { get; set; }

    public DateTime? PpContractEndDate { get; set; }
}
