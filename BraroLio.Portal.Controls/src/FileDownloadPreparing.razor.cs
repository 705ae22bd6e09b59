/*
 * Code-behind for a Razor component that receives file counts, a percentage, a remaining-time text
 * and a cancel callback, and turns total and remaining counts into a whole-number progress value
 * on each parameter update.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace BraroLio.Portal.Controls
{
    public partial class FileDownloadPreparing : AlsalioControlComponentBase
    {
        [Parameter]
        public int? TotalFileNumber { get; set; }
        [Parameter]
        public int? RemainingFileNumber { get; set; }
        [Parameter]
        public int? CompletedFileNumber { get; set; }
        [Parameter]
        public EventCallback OnCancel { get; set; }
        [Parameter]
        public double? CompletedPercentage { get; set; }

        [Parameter]
        public string RemainingTime { get; set; }= string.Empty;

        /// <summary>
        /// Starts at 0 and keeps its last value whenever the guard below fails.
        /// </summary>
        int _progressValue = 0;

        protected override void OnParametersSet()
        {
            // A zero total is excluded because it would divide by zero.
            if (TotalFileNumber != null && RemainingFileNumber != null && TotalFileNumber != 0)
            {
                // Completed share of the total, rounded to a whole number, for example 1 remaining
                // of 3 gives 67.
                _progressValue = (int)Math.Round((double)(TotalFileNumber.Value - RemainingFileNumber.Value) / TotalFileNumber.Value * 100);
            }
            base.OnParametersSet();
        }
    }
}
