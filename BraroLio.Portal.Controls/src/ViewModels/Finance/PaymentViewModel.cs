/*
 * Payment row for display. Amount and OutstandingAmount are nullable, and Status comes from
 * FinancialStatuses.
 */
using System;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Controls.ViewModels.Finance
{
    public class PaymentViewModel
    {
        public string AccountNumber { get; set; }
        public string PaymentName { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public decimal? Amount { get; set; }
        public decimal? OutstandingAmount { get; set; }
        public FinancialStatuses Status { get; set; }
    }
}
