/*
 * One named group of alert events, with its count and a display colour defaulting to black.
 */
using BraroLio.Portal.Model.Entities;


namespace BraroLio.Portal.Model.Models;

public class AlertSection
{
    public string Name { get; set; } = string.Empty;

    public string SectionColor { get; set; } = "black";

    public string SectionEvents { get; set; } = string.Empty;

    public int Count { get; set; }
}
