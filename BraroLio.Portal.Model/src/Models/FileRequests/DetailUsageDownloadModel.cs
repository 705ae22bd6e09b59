/*
 * Extends a file download request with a resolution period, a resolution size, and a Values string
 * that starts empty.
 */
using BraroLio.Common.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Model.Models.FileRequests;

public class DetailUsageDownloadModel : FileDownloadRequestCreateDto
{
    public DateTimePeriods ResolutionPeriod { get; set; }

    public int ResolutionSize { get; set; }

    public string Values { get; set; } = string.Empty;
}
