/*
 * Optional filters for export detail queries: trigger, participant code and export name, each
 * nullable.
 */
using BraroLio.Settlements.FrontEnd.SharedModel.Enums;

namespace BraroLio.Settlements.FrontEnd.SharedModel.Requests;

public class ExportDetailRequest
{
    public eSettlementExportTrigger? Trigger { get; set; }
    public string? ParticipantCode { get; set; }
    public string? ExportName { get; set; }
}
