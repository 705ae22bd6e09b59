/*
 * Empty notification list item shape that declares no fields yet.
 */
namespace BraroLio.Portal.Model.Interface
{
    public class NotificationItemDto
    {
    }
}
