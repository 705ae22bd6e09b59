/*
 * Statement row for display. The money fields are nullable, DueDate is a plain DateTime, and the
 * status property is named Statuses.
 */
using System;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Controls.ViewModels.Finance
{
    public class StatementViewModel
    {
        public DateTime Date { get; set; }
        public string AccountNumber { get; set; }
        public string StatementNumber { get; set; }
        public decimal? Outstanding { get; set; }
        public decimal? Overdue { get; set; }
        public DateTime DueDate { get; set; }
        public decimal? TotalAmount { get; set; }

        public FinancialStatuses Statuses { get; set; }
    }
}
