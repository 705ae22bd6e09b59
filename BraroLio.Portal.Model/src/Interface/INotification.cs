namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The notifications of an org, user or login.
/// </summary>
public interface INotification : IEntity<IEntityInstance<NotificationDataDto, NotificationUpdateDto>, NotificationDataDto, NotificationUpdateDto, NotificationQueryDto, NotificationItemDto>
{
}
