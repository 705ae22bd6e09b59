/*
 * Shapes area data for display. AreaDataDto holds an area's codes and a query result of per-case
 * details, and each AreaCaseDetails describes one settlement case with billing and market volumes
 * whose differences are computed on each read.
 */
using System;
using System.Security.AccessControl;
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Entities;
using BraroLio.Settlements.Model.Enums;
using static System.Runtime.InteropServices.JavaScript.JSType;


namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public partial class AreaCaseDetails
    {

        public int SettlementCase { get; set; }
        public int ContractYear { get; set; }
        public int Weekno { get; set; }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool LatestCase { get; set; }

        public bool CheckMeterDataLoaded { get; set; }
        public bool Authorized { get; set; }
        public SettlementRunStatus SettlementStatus { get; set; }
        public string? SettlementStatusText { get; set; }
        public decimal BillingGrossMWh { get; set; }
        public decimal MarketGrosMWh { get; set; }
        /// <summary>
        /// Recomputed from the two MWh properties on every read; for example, 120.5 billing minus
        /// 118.0 market gives 2.5, and a negative value means market exceeds billing.
        /// </summary>
        public decimal DiffKwh { get { return BillingGrossMWh - MarketGrosMWh; } }
        public decimal AbsDiffKwh { get { return Math.Abs(BillingGrossMWh - MarketGrosMWh); } }

    }


    public partial class AreaDataDto
    {
        /// <summary>
        /// Copies only AreaCode and Geo, so RegionCode stays empty and CaseDetails starts as a new
        /// empty result for the caller to fill.
        /// </summary>
        public static explicit operator AreaDataDto(Entities.Area v)
        {
            return new AreaDataDto()
            {
                AreaCode = v.AreaCode,
                Geo = v.Geo,
            };
        }




        public string RegionCode { get; set; } = string.Empty;
        public string AreaCode { get; set; } = string.Empty;
        public string Geo { get; set; } = string.Empty;

        public QueryResult<AreaCaseDetails> CaseDetails { get; set; } = new Portal.Model.QueryResult<AreaCaseDetails>();

    }
}
