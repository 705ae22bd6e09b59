/*
 * Holds the from and to dates chosen in a date filter.
 */
using System;

namespace BraroLio.Portal.Controls.ViewModels.Filter
{
    public class DateFilterResult
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
