namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// The kind of an outbox event, by name.
/// </summary>
public class EventType
{
    public int EventTypeId { get; set; }

    public string Name { get; set; } = null!;
}
