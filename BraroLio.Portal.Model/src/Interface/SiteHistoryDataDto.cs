/*
 * DTOs for site history values. The data and update shapes share the same five fields: a named
 * history item, a from–to date range, a decimal value and a reset flag. The item type is empty and
 * the query type inherits only QueryRequest.
 */
namespace BraroLio.Portal.Model.Interface;

public class SiteHistoryDataDto
{
    public string HistoryItemName { get; set; } = string.Empty;
    public DateTime FromDate { get; set; }
    public DateTime ToDate { get; set; }
    public decimal Value { get; set; }
    public bool Reset { get; set; }
}

public class SiteHistoryItemDto
{
}

public class SiteHistoryUpdateDto
{
    public string HistoryItemName { get; set; } = string.Empty;
    public DateTime FromDate { get; set; }
    public DateTime ToDate { get; set; }
    public decimal Value { get; set; }
    public bool Reset { get; set; }
}
public class SiteHistoryQueryDto : QueryRequest
{
}
