/*
 * Revision record for a participant's settlement case over a start and end date, with revision
 * type, settlement status and two total amounts.
 */
using System;

namespace BraroLio.Settlements.Model.Entities;

public class CaseRevisionData
{
    public int Mult { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public int ParticipantId { get; set; }

    public int SettlementCase { get; set; }

    public string RevType { get; set; } = string.Empty;

    public string SettlementStatus { get; set; } = string.Empty;

    public decimal TotalSettlementDraveDorst { get; set; }

    public decimal AemoTotalMwhWithUfe { get; set; }
}
