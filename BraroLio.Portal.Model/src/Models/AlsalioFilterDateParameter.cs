/*
 * Holds an optional lower and upper date, either of which may be null.
 */
namespace BraroLio.Portal.Model.Models;

public class AlsalioFilterDateParameter
{
    public DateTime? MinDate { get; set; }
    public DateTime? MaxDate { get; set; }
}
