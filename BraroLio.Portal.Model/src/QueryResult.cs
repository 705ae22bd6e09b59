/*
 * Carries one page of items with its paging numbers, a total count and per-field error messages.
 * Items is always present, possibly empty, and IsSuccess depends only on whether any error has
 * been added. Skip and Take give the row offset and row count for fetching a page, and TotalPages
 * is computed from TotalCount and PageSize each time it is read.
 */
namespace BraroLio.Portal.Model;

public class QueryResult<TItem>
{
    public QueryResult()
    {
    }

    /// <summary>
    /// Copies only the paging values; TotalCount stays 0 until it is set, and Skip reads it.
    /// </summary>
    public QueryResult(QueryRequest queryRequest)
    {
        PageNum = queryRequest.PageNum;
        PageSize = queryRequest.PageSize;
    }

    public List<TItem> Items { get; set; } = [];
    public int PageNum { get; set; }
    public int PageSize { get; set; }
    public int TotalCount { get; set; }
    public string? AdditionalOption { get; set; }

    public int TotalPages => GetTotalPages();

    /// <summary>
    /// Messages per field for a query that was refused; the result holds no items then.
    /// </summary>
    public Dictionary<string, List<string>> Errors { get; set; } = [];

    /// <summary>
    /// Adding even one message makes the result unsuccessful.
    /// </summary>
    public bool IsSuccess => Errors.Count == 0;

    /// <summary>
    /// Creates the list for a field on first use; repeated messages for the same field are all
    /// kept.
    /// </summary>
    public void AddError(string message, string field)
    {
        if (!Errors.TryGetValue(field, out var messages))
            Errors[field] = messages = [];
        messages.Add(message);
    }

    /// <summary>
    /// Set TotalCount before calling this, since it changes PageNum. With TotalCount 2500, PageSize
    /// 1000 and PageNum 3, it returns 2000. With TotalCount 500, it resets PageNum to 1 and returns
    /// 0. A PageNum past the last page is not clamped, so PageNum 5 returns 4000 and the fetch
    /// finds no rows.
    /// </summary>
    public int Skip()
    {
        if (TotalCount > PageSize)
            return (PageNum - 1) * PageSize;

        PageNum = 1;
        return 0;
    }

    public int Take()
    {
        return PageSize;
    }

    private int GetTotalPages()
    {
        // Rounds a partial page up: 2500 rows at 1000 per page gives 2.5, which becomes 3 pages. A
        // TotalCount of 0 gives 0 pages.
        var totalPages = (int)Math.Ceiling((double)TotalCount / PageSize);
        return totalPages > 0 ? totalPages : 0;
    }

    /// <summary>
    /// Leaves PageNum, PageSize and TotalCount at 0 and AdditionalOption null, for results that are
    /// not paged.
    /// </summary>
    public static QueryResult<TItem> Success(List<TItem> items)
    {
        return new QueryResult<TItem>
        {
            Items = items
        };
    }

    /// <summary>
    /// Unlike the other overload, this one sets AdditionalOption to an empty string instead of
    /// leaving it null.
    /// </summary>
    public static QueryResult<TItem> Success(List<TItem> items, int pageNum, int pageSize, int totalCount)
    {
        return new QueryResult<TItem>
        {
            Items = items,
            PageNum = pageNum,
            PageSize = pageSize,
            TotalCount = totalCount,
            AdditionalOption = string.Empty
        };
    }
}
