/*
 * Builds an ISettlementService for an org code; any use raises a compiler warning.
 */
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Portal.Service;

[Obsolete("DO NOT USE !!!! use ISettlementServiceFactory instead")]
public interface IMarketSettlementServiceFactory
{
    ISettlementService Create(string orgCode);
}
