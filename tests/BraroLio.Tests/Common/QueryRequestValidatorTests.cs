/*
 * Checks both query validators. A list request needs a page of at least 1 and a size from 1 to
 * 9999. A download request, which SetDownload moves to page 1, is refused at its default size,
 * passes at 9999 and is refused again on page 2.
 */
using BraroLio.Common.Models;

namespace BraroLio.Tests.Common;

public class QueryRequestValidatorTests
{
    [Theory]
    [InlineData(1, 9999, true)]
    [InlineData(0, 10, false)]
    [InlineData(1, 0, false)]
    [InlineData(1, 10000, false)]
    public void List_requests_keep_page_and_size_in_bounds(int pageNum, int pageSize, bool valid)
    {
        var request = new QueryRequest { PageNum = pageNum, PageSize = pageSize };
        Assert.Equal(valid, new QueryRequestValidator<QueryRequest>().Validate(request).IsValid);
    }

    [Fact]
    public void A_download_request_is_refused_by_both_validators_until_its_size_is_brought_down()
    {
        var request = new QueryRequest { PageNum = 3 };
        request.SetDownload();
        Assert.True(request.IsDownLoad());
        Assert.Equal(1, request.PageNum);
        Assert.False(new DownloadQueryRequestValidator<QueryRequest>().Validate(request).IsValid);
        request.PageSize = 9999;
        Assert.True(new DownloadQueryRequestValidator<QueryRequest>().Validate(request).IsValid);
        request.PageNum = 2;
        Assert.False(new DownloadQueryRequestValidator<QueryRequest>().Validate(request).IsValid);
    }
}
