/*
 * Notification query that carries only the inherited QueryRequest members, no filters.
 */
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    public class NotificationQueryDto : QueryRequest
    {
    }
}
