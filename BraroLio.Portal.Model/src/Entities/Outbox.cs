/*
 * Stores an outbox event for later dispatch by event type. The serialized payload is limited to
 * 1000 characters, scheduling and processing times are kept in UTC, and creator details come from
 * ICreatedBy.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Entities.Base;

namespace BraroLio.Portal.Model.Entities;

public partial class Outbox : ICreatedBy
{
    public Guid Id { get; set; }
    [Required]
    [MaxLength(1000)]
    public string Payload { get; set; } = null!;
    /// <summary>
    /// Null means no dispatch time has been scheduled.
    /// </summary>
    public DateTime? ScheduledUtc { get; set; } // Schedule event dispatch time
    public DateTime? ProcessedUtc { get; set; } // When handlers are done

    public bool Processed { get; set; } // Handly events are done

    public int EventTypeId { get; set; }

    public virtual EventType EventType { get; set; } = null!;

    [MaxLength(250)]
    public string? CreatedBy { get; set; }
    [MaxLength(250)]
    public string? CreatedName { get; set; }
    public DateTime CreatedUtc { get; set; }
}
