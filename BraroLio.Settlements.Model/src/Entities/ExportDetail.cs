/*
 * Records one export produced for a participant's case. It holds the export name and org code,
 * when it last ran, and where the file went (container, location, name, URL), plus free-text notes
 * and the number of rows it held.
 */
using System;

namespace BraroLio.Settlements.Model.Entities;

public class ExportDetail
{
    public int ExportDetailId { get; set; }

    public int CaseId { get; set; }

    public int ParticipantId { get; set; }

    public string OrgCode { get; set; } = string.Empty;

    public string ExportName { get; set; } = string.Empty;

    public DateTime LastExported { get; set; }

    public string Container { get; set; } = string.Empty;

    public string FileLocation { get; set; } = string.Empty;

    public string FileName { get; set; } = string.Empty;

    public string FileUrl { get; set; } = string.Empty;

    public string Notes { get; set; } = string.Empty;

    public int RowCount { get; set; }
}
