/*
 * Holds the lower and upper bounds chosen in a number filter.
 */
namespace BraroLio.Portal.Controls.ViewModels.Filter
{
    public class DecimalFilterResult
    {
        public decimal From { get; set; }
        public decimal To { get; set; }
    }
}
