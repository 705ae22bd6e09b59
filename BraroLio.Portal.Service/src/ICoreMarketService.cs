/*
 * Saves market prices for a requested date, which may be null.
 */
namespace BraroLio.Portal.Service;

public interface ICoreMarketService
{
    Task SaveMarketPricesAsync(DateTime? requestDate);
}
