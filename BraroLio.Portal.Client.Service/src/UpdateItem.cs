/*
 * A property type, an id, a name and a value; the name and value start as empty strings.
 */
using BraroLio.Portal.Model.Enums;

public class UpdateItem
{
    public PropertyType Type { get; set; }
    public string Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public object Value { get; set; } = string.Empty;
}
