namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// One event; the update takes a portal file update, as its implementers do.
/// </summary>
public interface IEventInstance : IEntityInstance<EventDataDto, PortalFileUpdateDto>
{
}
