/*
 * Transaction row whose aging figures are worked out from DueDate and Outstanding against today's
 * local date each time they are read, so the same object can give new results on a later day.
 */
using System;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.ViewModels.Finance
{
    public class TransactionViewModel
    {
        public AccountFinanceType? Type { get; set; }
        public DateTime Date { get; set; }
        public string AccountNumber { get; set; }
        public string Id { get; set; }
        public string SiteCode { get; set; }
        public string Description { get; set; }
        public string TransactionRef { get; set; } = string.Empty;
        public decimal? Amount { get; set; }
        public decimal Outstanding { get; set; }
        public DateTime? DueDate { get; set; }
        /// <summary>
        /// Each bucket returns the full Outstanding once DueDate is strictly before today minus N
        /// days, and otherwise zero. The buckets overlap: a date due 40 days ago counts in Overdue,
        /// Over15 and Over30 but not in Over60. A null DueDate gives zero.
        /// </summary>
        public decimal Overdue => (DueDate.HasValue && DueDate < DateTime.Today)? Outstanding : decimal.Zero;
        public decimal Over15 => (DueDate.HasValue && DueDate < DateTime.Today.AddDays(-15)) ? Outstanding : decimal.Zero;
        public decimal Over30 => (DueDate.HasValue && DueDate < DateTime.Today.AddDays(-30)) ? Outstanding : decimal.Zero;
        public decimal Over60 => (DueDate.HasValue && DueDate < DateTime.Today.AddDays(-60)) ? Outstanding : decimal.Zero;
        public decimal Over90 => (DueDate.HasValue && DueDate < DateTime.Today.AddDays(-90)) ? Outstanding : decimal.Zero;
        /// <summary>
        /// With a null DueDate the lifted comparison is false, so .Value is only read when a date
        /// exists. The result is also zero when nothing is outstanding. For example, a date due 12
        /// days ago with 50 owed gives 12.
        /// </summary>
        public int OverdueDays => (DueDate < DateTime.Today && Outstanding > decimal.Zero) ? DateTime.Today.Subtract(DueDate.Value).Days : 0;
        public decimal? Balance { get; set; }
        public FinancialStatuses Status { get; set; }
    }
}
