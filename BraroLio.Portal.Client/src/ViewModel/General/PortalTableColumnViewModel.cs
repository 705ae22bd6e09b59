/*
 * Describes one table column: the data field it shows, its heading, alignment text, an optional
 * width and whether it can be sorted.
 */
namespace BraroLio.Portal.Client.ViewModel.General;

public class PortalTableColumnViewModel
{
    public string? DataName { get; set; }
    public string? Title { get; set; }
    public string? Align { get; set; }

    /// <summary>
    /// 0:Left,  1:Right
    /// </summary>
    public int Order { get; set; } = 1;

    public int? Width { get; set; }

    public bool Sortable { get; set; } = false;
}
