namespace BraroLio.Settlements.FrontEnd.SharedModel;

/// <summary>
/// Paging envelope that carries an arbitrary filter item of type T alongside the page number and
/// page size.
/// </summary>
public class PageRequest<T>
{
    public bool IsPaged { get; set; } = true;
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 50;
    public T item { get; set; }


    /// <summary>
    /// Call before querying, so that a zero or negative Page or PageSize falls back to 1 and 50
    /// instead of producing a bad skip or take.
    /// </summary>
    public void ValidatePageParameters()
    {
        // Validate and apply default values
        if (Page <= 0)
        {
            Page = 1; // Default page number
        }

        if (PageSize <= 0)
        {
            PageSize = 50; // Default page size
        }
    }

    /// <summary>
    /// Call this method after you've calculated the total count of items.
    /// </summary>
    /// <param name="totalRowCount">The total number of items in the dataset.</param>
    public void SetPageParameters(int totalRowCount)
    {
        // Adjust the page number if it exceeds the total page count
        if (totalRowCount < (Page * PageSize))
        {
            // Clamps to the last page, e.g. 120 rows at size 50 asking for page 5 gives
            // ceiling(2.4) = 3. Zero rows gives page 0, and PageSize must be positive here or this
            // divides by zero.
            Page = (int) Math.Ceiling((decimal) totalRowCount / PageSize);
        }
    }
}
