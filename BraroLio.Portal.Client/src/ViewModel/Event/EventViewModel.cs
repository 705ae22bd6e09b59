/*
 * Event entry whose properties are init-only, except Description, which can change later.
 */
namespace BraroLio.Portal.Client.ViewModel.Event;
/// <summary>
/// Record equality compares all eight properties by value.
/// </summary>
public record EventViewModel
{
    public int EventId { get; init; }
    public string LoginUser { get; init; }
    public string OrgCode { get; init; }
    public string Entity { get; init; }
    public DateTime? TimeStamp { get; init; }
    public Guid? ReferenceId { get; init; }
    public string Status { get; init; }
    public string Description { get; set; }
}
