namespace BraroLio.Settlements.Model;

/// <summary>
/// One step shown in the exception process timeline. The shown steps are placed by SortOrder.
/// </summary>
public class ExceptionProcessStep
{
    /// <summary>
    /// Point in the whole process
    /// </summary>
    public int SortOrder { get; set; }

    /// <summary>
    /// Overriden Name/Title of the step
    /// </summary>
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// Overriden description
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// The property name hides the System.DateTime type inside this class, so members here must
    /// fully qualify that type if they need it.
    /// </summary>
    public DateTime? DateTime { get; set; }
    public bool IsDue { get; set; }
    public bool IsCurrentStep { get; set; }

    public DateTime? DueDate { get; set; }
}
