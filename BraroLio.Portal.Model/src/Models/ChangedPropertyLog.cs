/*
 * Names one changed property with its before and after values as text.
 */
namespace BraroLio.Portal.Model.Models;

public class ChangedPropertyLog
{
    public string? PropertyName { get; set; }

    public string? OriginalValue { get; set; }

    public string? CurrentValue { get; set; }
}
