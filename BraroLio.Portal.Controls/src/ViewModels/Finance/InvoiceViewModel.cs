/*
 * Invoice row for display. The money fields are nullable, but Date, the period dates and DueDate
 * are plain DateTime, so an unset date holds DateTime.MinValue rather than null.
 */
using System;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Controls.ViewModels.Finance
{
    public class InvoiceViewModel
    {
        public string InvoiceNumber { get; set; }
        public string AccountNumber { get; set; }
        public DateTime Date { get; set; }
        public string SiteCode { get; set; }
        public decimal? Total { get; set; }
        public decimal? Outstanding { get; set; }
        public DateTime PeriodFromDate { get; set; }
        public DateTime PeriodToDate { get; set; }
        public decimal? Overdue { get; set; }
        public DateTime DueDate { get; set; }
        public FinancialStatuses Status { get; set; }
    }
}
