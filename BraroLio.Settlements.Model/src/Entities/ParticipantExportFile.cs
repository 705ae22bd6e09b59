/*
 * Per-participant export setting with the same scope, trigger, active window, demo flag and name
 * fields as ExportFile, keyed by participant id.
 */
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Entities;

public class ParticipantExportFile
{
    public int ParticipantId { get; set; }

    public ExportFileScope Scope { get; set; }

    public ExportTrigger Trigger { get; set; }

    public bool IsActive { get; set; }

    public bool IsDemo { get; set; }

    public DateTime ActiveFrom { get; set; }

    public DateTime ActiveUnitl { get; set; }

    public string ExportName { get; set; } = string.Empty;
}
