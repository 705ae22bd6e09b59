/*
 * Defines an export by name: its scope, trigger, active flag and active window, demo flag, an
 * optional day of the week, and whether it is a settlement-case export.
 */
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Entities;

public class ExportFile
{
    public int FileId { get; set; }

    public ExportFileScope Scope { get; set; }

    public ExportTrigger Trigger { get; set; }

    public bool IsActive { get; set; }

    public bool IsDemo { get; set; }

    public DateTime ActiveFrom { get; set; }

    public DateTime ActiveUnitl { get; set; }

    public string ExportName { get; set; } = string.Empty;
    public int? DayOfWeek { get; set; }
    public bool IsSettlementCaseExport { get; set; }
}
