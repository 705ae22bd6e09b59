/*
 * A calendar belongs to an org and holds dated CalendarDay rows, each with an optional Tag; each
 * day points back to its calendar through CalendarId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Entities;

public class Calendar
{
    [Key]
    public int CalendarId { get; set; }
    public int OrgId { get; set; }
    public string? CalendarName { get; set; }

    public virtual Market? Market { get; set; }
    public virtual Org? Org { get; set; }
    /// <summary>
    /// Typed nullable but initialised to an empty list, so a new Calendar starts with no days
    /// rather than null.
    /// </summary>
    public virtual ICollection<CalendarDay>? CalendarDays { get; set; } = new List<CalendarDay>();
}

public class CalendarDay
{
    public int CalendarDayId { get; set; }
    public int CalendarId { get; set; }
    public DateTime CalendarDate { get; set; }
    public string? Tag { get; set; }

    public virtual Calendar? Calendar { get; set; }
}
