/*
 * Hands out an ISettlementService asynchronously, so callers await it.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;

public interface ISettlementOrgClientServiceProvider
{
    Task<ISettlementService> GetSettlementService();
}
