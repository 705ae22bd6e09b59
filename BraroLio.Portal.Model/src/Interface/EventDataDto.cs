/*
 * Carries the full detail of one logged event: who raised it, from where, at what severity and
 * time, with payload and alert state. It is built from an EventLog entity through an explicit
 * conversion. Most string members start empty, so a default instance has no null strings except
 * the few noted below.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class EventDataDto
{
    public int EventId { get; set; }
    public string EventName { get; set; } = string.Empty;
    public string Location { get; set; } = string.Empty;
    public string LoginUser { get; set; } = string.Empty;
    public string Application { get; set; } = string.Empty;
    public Guid ReferenceId { get; set; }
    public string UserIdentifier { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    public string Entity { get; set; } = string.Empty;
    public string Resource { get; set; } = string.Empty;
    public string SeverityLevel { get; set; } = string.Empty;
    public string Level { get; set; } = string.Empty;
    /// <summary>
    /// Connection, HostName, Payload and AlertDescription have no empty default and stay null until
    /// assigned.
    /// </summary>
    public string Connection { get; set; }
    public string Ip { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public string HostName { get; set; }
    public DateTime TimeStamp { get; set; }
    public string Payload { get; set; }
    public string Response { get; set; } = string.Empty;
    /// <summary>
    /// These alert fields are nullable, so an unset value remains null rather than false and the
    /// conversion copies it unchanged.
    /// </summary>
    public bool? IsAlertRequired { get;  set; }
    public bool? AlertSentStatus { get;  set; }
    public string AlertDescription { get; set; }
    public DateTime? AlertSentAt { get; set; }
    /// <summary>
    /// Copies each field one to one from the EventLog. Response is not assigned here, so a
    /// converted instance keeps its empty default for it.
    /// </summary>
    public static explicit operator EventDataDto(EventLog v)
            => new()
            {
                EventId = v.EventId,
                ReferenceId = v.ReferenceId,
                EventName = v.EventName,
                Location = v.Location,
                LoginUser = v.LoginUser,
                Application = v.Application,
                UserIdentifier = v.UserIdentifier,
                OrgCode = v.OrgCode,
                Entity = v.Entity,
                Resource = v.Resource,
                SeverityLevel = v.SeverityLevel,
                Level = v.Level,
                Connection = v.Connection,
                Ip = v.Ip,
                Description = v.Description,
                Type = v.Type,
                HostName = v.HostName,
                TimeStamp = v.TimeStamp,
                Payload = v.Payload,
                IsAlertRequired= v.IsAlertRequired,
                AlertSentStatus = v.AlertSentStatus,
                AlertDescription= v.AlertDescription,
                AlertSentAt= v.AlertSentAt,

            };
}
