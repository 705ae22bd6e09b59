/*
 * Describes a paged, filtered, sorted query and its validation rules. The paging values are
 * settable without checks, so correctness rests on running one of the two FluentValidation
 * validators: the general one caps PageSize at MaxPageSize, and the download one pins PageNum to 1
 * and allows up to MaxDownloadSize. SetDownload switches a request into download mode, and
 * QueryRequestWithLabels adds a label array that ReadQueryRequest sends as repeated values.
 */
using System.Text.Json.Serialization;
using FluentValidation;

namespace BraroLio.Portal.Model;

public class QueryRequest
{
    /// <summary>
    /// The defaults give page 1 with 1000 rows when a caller sets nothing.
    /// </summary>
    private int _pageNum = 1;
    private int _pageSize = 1000;

    /// <summary>
    /// This private field is invisible to GetProperties, so ReadQueryRequest never writes download
    /// mode into the query string; the flag only exists on the instance.
    /// </summary>
    [JsonIgnore]
    private bool _isDownload;


    public bool CountOnly { get; set; }
    public bool NoCount { get; set; }
    public bool IsDescending { set; get; }

    public int PageNum
    {
        set => _pageNum = value;
        get => _pageNum;
    }

    public int PageSize
    {
        set => _pageSize = value;
        get => _pageSize;
    }

    public string Search { get; set; } = string.Empty;
    public string OrderBy { get; set; } = string.Empty;
    public string Where { get; set; } = string.Empty;

    /// <summary>
    /// Replaces any earlier OrderBy text with the string built from the column-to-sort map.
    /// </summary>
    public void SetOrderBy(Dictionary<string, Common.Enums.SortType> columnList)
    {
        OrderBy = Common.Extensions.StringExtensions.GetOrderByString(columnList);
    }

    /// <summary>
    /// Call this after any paging setters, because a later PageNum or PageSize assignment
    /// overwrites these values while _isDownload stays true. Setting NoCount and clearing CountOnly
    /// asks for the rows only, without a total count.
    /// </summary>
    public void SetDownload()
    {
        _isDownload = true;
        _pageSize = Constants.Options.MaxDownloadSize;
        _pageNum = 1;
        NoCount = true;
        CountOnly = false;
    }

    /// <summary>
    /// A method rather than a property, so JSON serialisation and ReadQueryRequest's reflection
    /// both ignore it.
    /// </summary>
    public bool IsDownLoad()
    {
        return _isDownload;
    }
}

public class QueryRequestWithLabels : QueryRequest
{
    public string[] Labels { get; set; } = [];
}

/// <summary>
/// VALIDATION
/// </summary>
public class QueryRequestValidator<T> : AbstractValidator<T> where T : QueryRequest
{
    /// <summary>
    /// PageNum and PageSize must each be at least 1; for example, PageSize 0 or a PageSize above
    /// MaxPageSize fails validation.
    /// </summary>
    public QueryRequestValidator()
    {
        RuleFor(e => e.PageNum).GreaterThanOrEqualTo(1);
        RuleFor(e => e.PageSize).GreaterThanOrEqualTo(1);
        RuleFor(e => e.PageSize).LessThanOrEqualTo(Constants.Options.MaxPageSize);
    }
}

public class DownloadQueryRequestValidator<T> : AbstractValidator<T> where T : QueryRequest
{
    /// <summary>
    /// Matches what SetDownload produces: exactly page 1 with a size up to MaxDownloadSize, so a
    /// PageNum of 2 fails.
    /// </summary>
    public DownloadQueryRequestValidator()
    {
        RuleFor(e => e.PageNum).Equal(1);
        RuleFor(e => e.PageSize).GreaterThanOrEqualTo(1);
        RuleFor(e => e.PageSize).LessThanOrEqualTo(Constants.Options.MaxDownloadSize);
    }
}
