/*
 * Carries paging, search, ordering and filter options for list queries, with validators that bound
 * the paging values and a download mode that switches to one large, uncounted first page.
 */
using System.Text.Json.Serialization;
using FluentValidation;
using BraroLio.Common.Enums;
using BraroLio.Common.Extensions;

namespace BraroLio.Common.Models
{
    public class QueryRequest
    {
        public int PageNum { get; set; } = 1;

        /// <summary>
        /// The default equals the validators' upper limit of 9999.
        /// </summary>
        public int PageSize { get; set; } = 9999;
        public string Search { get; set; } = string.Empty;
        public bool CountOnly { get; set; }

        public string OrderBy { get; set; } = string.Empty;

        public string Where { get; set; } = string.Empty;

        public bool NoCount { get; set; }

        [JsonIgnore] private bool _isDownload = false;

        /// <summary>
        /// Replaces any existing OrderBy with text built from the column-to-sort map.
        /// </summary>
        public void SetOrderBy(Dictionary<string, SortType> columnList)
        {
            OrderBy = columnList.GetOrderByString();
        }

        /// <summary>
        /// Forces the first page and a page size of 100000, and turns off both counting and
        /// count-only mode; the flag is read back through IsDownLoad.
        /// </summary>
        public void SetDownload()
        {
            _isDownload = true;
            PageSize = 100000;
            PageNum = 1;
            NoCount = true;
            CountOnly = false;
        }

        public bool IsDownLoad()
        {
            return _isDownload;
        }
    }

    public class QueryRequestWithLabels : QueryRequest
    {
        public string[] Labels { get; set; } = Array.Empty<string>();
    }

    public class QueryRequestValidator<T> : AbstractValidator<T> where T : QueryRequest
    {
        public QueryRequestValidator()
        {
            RuleFor(e => e.PageNum).GreaterThanOrEqualTo(1);
            RuleFor(e => e.PageSize).GreaterThanOrEqualTo(1);
            RuleFor(e => e.PageSize).LessThanOrEqualTo(9999);
        }
    }

    public class DownloadQueryRequestValidator<T> : AbstractValidator<T> where T : QueryRequest
    {
        public DownloadQueryRequestValidator()
        {
            // Unlike QueryRequestValidator, this one accepts only page 1.
            RuleFor(e => e.PageNum).Equal(1);
            RuleFor(e => e.PageSize).GreaterThanOrEqualTo(1);
            RuleFor(e => e.PageSize).LessThanOrEqualTo(9999);
        }
    }
}
