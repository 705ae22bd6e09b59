/*
 * Holds an entity name and a list of file formats, both set only at creation and defaulting to
 * empty.
 */
namespace BraroLio.Portal.Model;

public class MetaData
{
    public string EntityName { get; init; } = string.Empty;
    public string[] FileFormats { get; init; } = [];
}
