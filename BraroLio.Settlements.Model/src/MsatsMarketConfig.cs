/*
 * Holds market standing data, created up front so it is not null right after construction.
 */
using BraroLio.MarketIntegration.Domain;

namespace BraroLio.Settlements.Model;

public class MsatsMarketConfig
{
  public MarketStandingData MarketStandingData { get; set; } = new();
}
