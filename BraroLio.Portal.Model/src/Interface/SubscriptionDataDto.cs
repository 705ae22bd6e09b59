/*
 * Subscription DTOs. A subscription is described by event type, title, description, instance type
 * and instance name, plus a date on the data shape. The item type is empty and the query type
 * inherits only QueryRequest.
 */
namespace BraroLio.Portal.Model.Interface;

public class SubscriptionDataDto
{
    /// <summary>
    /// All string fields default to empty, so they are never null on a new instance.
    /// </summary>
    public string EventType { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string InstanceType { get; set; } = string.Empty;
    public string Instance { get; set; } = string.Empty;
    public DateTime SubscriptionDate { get; set; }
}

public class SubscriptionItemDto
{
}
/// <summary>
/// Every field is nullable, unlike the empty-string defaults of SubscriptionDataDto, so an update
/// object can leave any of them unset.
/// </summary>
public class SubscriptionUpdateDto
{
    public string? EventType { get; set; }
    public string? Title { get; set; }
    public string? Description { get; set; }
    public string? InstanceType { get; set; }
    public string? Instance { get; set; }
}
public class SubscriptionQueryDto : QueryRequest
{
}
