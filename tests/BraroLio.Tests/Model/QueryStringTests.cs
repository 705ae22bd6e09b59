/*
 * Checks how query objects become request query strings. Paging and sort fields come first in a
 * fixed order, followed by the filters. Unset fields are left out. Dates are written in round-trip
 * form with escaped colons, and a list produces one parameter per value.
 */
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Tests.Model;

public class QueryStringTests
{
    [Fact]
    public void A_list_call_sends_paging_sort_direction_and_filters_but_no_blank_fields()
    {
        var query = new AccountDocumentQueryDto
        {
            PageNum = 2,
            PageSize = 50,
            OrderBy = "createdutc",
            IsDescending = true,
            DocumentType = AccountDocumentType.Alteration,
            From = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc),
        };

        // The UTC kind gives the trailing Z, and each colon in the time is escaped as %3A.
        Assert.Equal(
            "?IsDescending=True&OrderBy=createdutc&PageNum=2&PageSize=50&DocumentType=Alteration&From=2024-01-02T03%3A04%3A05.0000000Z",
            query.ReadQueryRequest().ToString());
    }

    [Fact]
    public void A_list_filter_goes_out_once_per_value()
    {
        var query = new QueryRequestWithLabels { Labels = ["a b", "c"] };

        // Paging goes out even when unset, as page 1 of size 1000; the space in "a b" is escaped
        // as %20.
        Assert.Equal("?PageNum=1&PageSize=1000&Labels=a%20b&Labels=c", query.ReadQueryRequest().ToString());
    }
}
