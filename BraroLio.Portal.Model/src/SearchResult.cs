namespace BraroLio.Portal.Model;

/// <summary>
/// Search result
/// </summary>
public class SearchResult
{
    /// <summary>
    /// Constructor
    /// </summary>
    public SearchResult()
    {
    }
}
