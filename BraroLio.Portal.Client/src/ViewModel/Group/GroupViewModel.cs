namespace BraroLio.Portal.Client.ViewModel.Group;

/// <summary>
/// Group row for listing and editing.
/// </summary>
public class GroupViewModel
{
    public int GroupId { get; set; }
    /// <summary>
    /// Group name
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Group description
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Last updated DateTimeUTC
    /// </summary>
    public DateTime LastUpdated { get; set; } = DateTime.Now;
    /// <summary>
    /// Null when no resource count was supplied.
    /// </summary>
    public int? Resources { get; set; }
}
