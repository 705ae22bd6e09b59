/*
 * Defines label shapes: an item with a string Id, a colour, and new and read-only flags, plus a
 * view model whose strings have no defaults.
 */
namespace BraroLio.Portal.Model.Models.Label;
public class LabelItemDtoSample
{
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public bool IsNew { get; set; }
    public string Id { get; set; } = string.Empty;
    public string Color { get; set; } = string.Empty;

    public bool ReadOnly { get; set; }
}

public class LabelViewModel
{
    public string LabelName { get; set; }
    public string LabelDescription { get; set; }
    public string Colour { get; set; }
}
