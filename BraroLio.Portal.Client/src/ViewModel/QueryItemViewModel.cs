namespace BraroLio.Portal.Client.ViewModel;

/// <summary>
/// One active query term shown as a chip: the query field it belongs to and its value.
/// </summary>
public class QueryItemViewModel
{
    public string Type { get; set; } = string.Empty;
    public string? Value { get; set; }
}
