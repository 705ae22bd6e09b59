/*
 * Lookup row keyed by each EventLogTypeEnum value itself, with a name of up to 100 characters.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

public class EventLogType
{
    [Key]
    public EventLogTypeEnum EventLogTypeId
    {
        get;
        set;
    }

    [StringLength(100)]
    public string? EventLogTypeName
    {
        get;
        set;
    }
}
