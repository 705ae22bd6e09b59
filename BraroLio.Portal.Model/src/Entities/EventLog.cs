/*
 * An event log entry recording who did what, where and when: identity fields, the event type,
 * severity and level, IP and host, a payload, alert tracking fields and an optional message and
 * exception. CreateAuditEventLog builds a new audit entry from the caller's values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class EventLog
{
    public int EventId
    {
        get;
        set;
    }

    /// <summary>
    /// Defaults to Guid.Empty; CreateAuditEventLog assigns a fresh Guid instead.
    /// </summary>
    public Guid ReferenceId { get; set; } = Guid.Empty;

    public string EventName { get; set; } = string.Empty;

    public string LoginUser { get; set; } = string.Empty;

    public string Application { get; set; } = string.Empty;

    public string UserIdentifier { get; set; } = string.Empty;

    public string OrgCode { get; set; } = string.Empty;

    public int ObjectTypeId
    {
        get;
        set;
    }

    public EventLogTypeEnum EventLogTypeId
    {
        get;
        set;
    }

    public EventLogType EventLogType
    {
        get;
        set;
    }

    public string Entity { get; set; } = string.Empty;

    public string SeverityLevel { get; set; } = string.Empty;

    public string Ip { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public string Location
    {
        get;
        set;
    }

    public string Resource
    {
        get;
        set;
    }

    public string Level
    {
        get;
        set;
    }

    public string Type { get; set; } = string.Empty;

    public string Connection
    {
        get;
        set;
    }

    public string Payload
    {
        get;
        set;
    }

    public string HostName
    {
        get;
        set;
    }

    public DateTime TimeStamp
    {
        get;
        set;
    }

    public bool IsAlertRequired
    {
        get;
        set;
    }

    public bool AlertSentStatus
    {
        get;
        set;
    }

    public string AlertDescription
    {
        get;
        set;
    }

    /// <summary>
    /// Nullable, so null means no send time has been recorded.
    /// </summary>
    public DateTime? AlertSentAt
    {
        get;
        set;
    }

    public string? Message
    {
        get;
        set;
    }

    public string? Exception
    {
        get;
        set;
    }

    /// <summary>
    /// Returns a new Audit entry and leaves this instance untouched. It stamps a fresh ReferenceId,
    /// the current UTC time, level Information and the application name, and copies the five
    /// arguments. Every other member keeps its initializer, so OrgCode and Ip, for example, stay
    /// empty strings.
    /// </summary>
    public EventLog CreateAuditEventLog
    (
        string eventName,
        string entityName,
        string loginUser,
        int objectTypeId,
        string payload
    )
    {
        return new EventLog
        {
            ReferenceId = Guid.NewGuid(),
            EventLogTypeId = EventLogTypeEnum.Audit,
            EventName = eventName,
            Entity = entityName,
            LoginUser = loginUser,
            ObjectTypeId = objectTypeId,
            TimeStamp = DateTime.UtcNow,
            Payload = payload,
            Level = "Information",
            Application = "BraroLio.Portal",
        };
    }
}
