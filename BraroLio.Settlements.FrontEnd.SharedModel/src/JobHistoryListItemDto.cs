/*
 * Wraps one history detail record as a tree node, with an optional list of child nodes so that
 * nested job history can be shown as a hierarchy.
 */
using System.Collections.Generic;

namespace BraroLio.Settlements.FrontEnd.SharedModel;

public record JobHistoryListItemDto
{
    public JobHistoryListItemDto(VHistoryAllDto HistoryDetail)
    {
        this.HistoryDetail = HistoryDetail;
    }

    public VHistoryAllDto HistoryDetail { get; init; }

    public List<JobHistoryListItemDto>? ChildItems { get; set; } = null;

    public void Deconstruct(out VHistoryAllDto HistoryDetail)
    {
        HistoryDetail = this.HistoryDetail;
    }
}
