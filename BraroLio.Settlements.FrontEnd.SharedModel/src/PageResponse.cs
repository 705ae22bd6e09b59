/*
 * One page of results, with a success flag, error text, paging values and a total item count.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;

public class PageResponse<T>
{
    public IEnumerable<T> Items { get; set; }
    public bool IsSuccess { get; set; } = true;
    public string ErrorMessage { get; set; } = string.Empty;
    /// <summary>
    /// Drives TotalPageCount: 120 items at PageSize 50 give ceiling(2.4) = 3 pages, and a PageSize
    /// of zero or less divides by 1.
    /// </summary>
    public int TotalItemCount { get; set; } = 0;

    /// <summary>
    /// Method to calculate the total number of pages
    /// </summary>
    public int TotalPageCount => (int)Math.Ceiling((decimal)TotalItemCount / (PageSize <= 0 ? 1 : PageSize));
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 50;
}
