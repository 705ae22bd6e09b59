namespace BraroLio.Portal.Client.ViewModel.Site;

/// <summary>
/// One page of a searchable list: its items, the search text and the page position.
/// </summary>
public class ListPageViewModel<T>
{
    public List<T> Items { get; set; } = [];
    public string SearchText { get; set; } = string.Empty;
    public int CurrentPageNumber { get; set; }
    public int TotalPageNumber { get; set; }
}
