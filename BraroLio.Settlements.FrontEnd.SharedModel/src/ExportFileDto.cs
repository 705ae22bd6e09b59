/*
 * Describes an export definition: its scope and trigger from the shared enums, active and demo
 * flags, an active period, and a DayOfWeek held as a plain int.
 */
using BraroLioFrontEndSharedEnums = BraroLio.Settlements.FrontEnd.SharedModel.Enums;
namespace BraroLio.Settlements.FrontEnd.SharedModel
{
    public class ExportFileDto
    {
        public int FileId { get; set; }

        public BraroLioFrontEndSharedEnums.eSettlementExportScope Scope { get; set; }

        public bool IsActive { get; set; }

        public bool IsDemo { get; set; }

        public string? ExportName { get; set; }

        public DateTime ActiveFrom { get; set; }

        public DateTime ActiveUntil { get; set; }

        public BraroLioFrontEndSharedEnums.eSettlementExportTrigger Trigger { get; set; }

        public bool IsSettlementCaseExport { get;set; }

        public int DayOfWeek { get; set; }
    }
}
