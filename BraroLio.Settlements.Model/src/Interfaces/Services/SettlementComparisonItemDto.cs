/*
 * Declares an empty class with no members in the services namespace.
 */
namespace BraroLio.Settlements.Model.Interfaces.Services;

public class SettlementComparisonItemDto
{
}
