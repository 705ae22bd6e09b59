/*
 * Describes one changed field: its name, old and new text, and an Importance that defaults to
 * Medium; ToString prints name, then old => new.
 */
namespace BraroLio.Settlements.Model;

public class FieldChange
{
    public string Name { get; set; } = string.Empty;
    public string OldValue { get; set; } = string.Empty;
    public string NewValue { get; set; } = string.Empty;
    public Importance Importance { get; set; } = Importance.Medium;

    public override string ToString()
    {
        return $"{Name}  {OldValue} => {NewValue}";
    }
}
