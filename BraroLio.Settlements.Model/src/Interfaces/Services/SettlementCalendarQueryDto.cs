/*
 * Query parameters for the calendar list, adding optional contract year and participant filters to
 * the shared QueryRequest.
 */
using BraroLio.Portal.Model;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class SettlementCalendarQueryDto : QueryRequest
{
    public int? ContractYear { get; set; }
    public string? ParticipantCode { get; set; }
}
