namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// System events, core-wide or for one org.
/// </summary>
public interface IEvent : IEntity<IEventInstance, EventDataDto, EventUpdateDto, EventQueryDto, EventItemDto>
{
}
