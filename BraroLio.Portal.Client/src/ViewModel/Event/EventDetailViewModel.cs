/*
 * Holds one logged event for display: its id and name, where and by whom it was raised, org,
 * entity and resource, severity and level, IP, description and type. It also carries an optional
 * reference id, connection, host, timestamp and payload.
 */
namespace BraroLio.Portal.Client.ViewModel.Event;
public class EventDetailViewModel
{
    public int? EventId { get; set; }
    public string EventName { get; set; } = string.Empty;
    public string Location { get; set; } = string.Empty;
    public string LoginUser { get; set; } = string.Empty;
    public string UserIdentifier { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    public string Entity { get; set; } = string.Empty;
    public string Resource { get; set; } = string.Empty;
    public string SeverityLevel { get; set; } = string.Empty;
    public string Level { get; set; } = string.Empty;
    public string Ip { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public Guid? ReferenceId { get; set; }
    public string? Connection { get; set; }
    public string? HostName { get; set; }
    /// <summary>
    /// Kept as text rather than a DateTime, so it is shown as received without parsing.
    /// </summary>
    public string? TimeStamp { get; set; }
    public string? Payload { get; set; }
}
