/*
 * Holds one nullable, settable list of untyped objects, which stays null until something assigns
 * it.
 */
namespace BraroLio.Portal.Model;

public class AppState
{
    public List<object>? ChartColorWay { get; set; }
}
