/*
 * Optional lower and upper date bounds; either may be null.
 */
namespace BraroLio.Portal.Client.ViewModel.General;

public class AlsalioGridPageFilterDateParameter
{
    public DateTime? MinDate { get; set; }
    public DateTime? MaxDate { get; set; }
}
