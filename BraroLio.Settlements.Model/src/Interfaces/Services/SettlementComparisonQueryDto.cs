/*
 * A comparison query that adds nothing to the inherited QueryRequest fields.
 */
using BraroLio.Portal.Model;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class SettlementComparisonQueryDto : QueryRequest
{
}
