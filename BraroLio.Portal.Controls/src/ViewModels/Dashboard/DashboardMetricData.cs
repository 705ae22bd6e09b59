/*
 * Figures for the dashboard. Each value is nullable, so a missing figure stays null instead of
 * reading as zero.
 */
using System;

namespace BraroLio.Portal.Controls.ViewModels.Dashboard
{
    public class DashboardMetricData
    {
        public decimal? AccountBalance { get; set; }

        public decimal? LatestBill { get; set; }

        public decimal? PreviousBill { get; set; }

        public int? PercentageDifference { get; set; }

        public decimal? EstimatedConsumption { get; set; }

        public DateTime? DueDate { get; set; }
    }
}
