/*
 * Holds one page of query results with the paging values needed to compute offsets and page
 * counts, seeded from a QueryRequest or built through the Success factories.
 */
namespace BraroLio.Common.Models
{
    public class QueryResult<TItem>
    {
        public List<TItem> Items { get; set; } = new();

        public QueryResult()
        {
        }

        public QueryResult(QueryRequest queryRequest)
        {
            PageNum = queryRequest.PageNum;
            PageSize = queryRequest.PageSize;
        }

        public int PageNum { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }

        public string AdditionalOption { get; set; }

        public int TotalPages => GetTotalPages();

        /// <summary>
        /// Needs TotalCount set first; when everything fits in one page it resets PageNum to 1 and
        /// returns 0, otherwise page 3 of size 10 skips 20.
        /// </summary>
        public int Skip()
        {
            if (TotalCount > PageSize)
            {
                return (PageNum - 1) * PageSize;
            }

            PageNum = 1;
            return 0;
        }

        public int Take()
        {
            return PageSize;
        }

        private int GetTotalPages()
        {
            // Rounds up, so 25 items at 10 per page gives 3 pages.
            var pages = (int)Math.Ceiling((double)TotalCount / PageSize);
            if (pages > 0)
            {
                return pages;
            }

            return 0;
        }

        /// <summary>
        /// Leaves the paging values and TotalCount at zero.
        /// </summary>
        public static QueryResult<TItem> Success(List<TItem> items)
        {
            return new QueryResult<TItem>
            {
                Items = items
            };
        }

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
}
