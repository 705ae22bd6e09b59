/*
 * Carries the reduced shape of an event used in list results. It is built by projecting an
 * EventLog query down to eight fields.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;
public class EventItemDto
{
    public int EventId { get; set; }
    public string LoginUser { get; set; } = string.Empty;
    public string UserIdentifier { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    public string Entity { get; set; } = string.Empty;
    /// <summary>
    /// Unlike the other strings here, Level has no empty default and stays null until assigned.
    /// </summary>
    public string Level { get; set; }
    public string Description { get; set; } = string.Empty;
    public DateTime TimeStamp { get; set; }
    /// <summary>
    /// Returns a deferred projection, so the caller can still add filtering, sorting or paging
    /// before enumeration runs the query.
    /// </summary>
    public static IQueryable<EventItemDto> Select(IQueryable<EventLog> source)
            => source.Select(v => new EventItemDto
            {
                EventId = v.EventId,
                LoginUser = v.LoginUser,
                UserIdentifier = v.UserIdentifier,
                OrgCode = v.OrgCode,
                Entity = v.Entity,
                Level = v.Level,
                Description = v.Description,
                TimeStamp = v.TimeStamp,
            });
}
