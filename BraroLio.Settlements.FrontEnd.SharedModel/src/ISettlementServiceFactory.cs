/*
 * Builds an ISettlementService synchronously from an org code, resource and Permission.
 */
using BraroLio.Portal.Model;

namespace BraroLio.Settlements.FrontEnd.SharedModel;

public interface ISettlementServiceFactory
{
    ISettlementService CreateService(string orgCode, string resource, Permission permission);
}
