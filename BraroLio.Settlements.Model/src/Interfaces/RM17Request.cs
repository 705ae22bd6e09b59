/*
 * Immutable positional record naming a participant, settlement case and NMI, with its absolute
 * difference.
 */
namespace BraroLio.Settlements.Model.Interfaces;

public record RM17Request(string OrgCode, string ParticipantCode, int SettlementCase, string NMI, decimal DifferenceAbs, int CaseId, int ParticipantId);
