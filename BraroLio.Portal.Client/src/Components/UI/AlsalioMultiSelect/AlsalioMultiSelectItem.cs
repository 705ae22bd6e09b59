namespace BraroLio.Portal.Client.Components.UI.AlsalioMultiSelect;

/// <summary>
/// One option of the multi-select: the item it stands for, its display name and its state.
/// </summary>
public class AlsalioMultiSelectItem<T>
{
    /// <summary>Identifies the option; each option gets its own key unless the caller sets one.</summary>
    public string Key { get; set; } = Guid.NewGuid().ToString();
    public string Name { get; set; } = string.Empty;
    public T? Item { get; set; }
    public bool IsSelected { get; set; }
    /// <summary>An option typed in by the user rather than fetched.</summary>
    public bool IsNew { get; set; }
    public bool IsValid { get; set; } = true;
    public string? ValidationMessage { get; set; }
    public string? AdditionalData1 { get; set; }
    public string? AdditionalData2 { get; set; }
}
