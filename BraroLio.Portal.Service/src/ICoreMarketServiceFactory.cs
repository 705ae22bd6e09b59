/*
 * Asynchronously builds an ICoreMarketService instance.
 */
namespace BraroLio.Portal.Service;

public interface ICoreMarketServiceFactory
{
    Task<ICoreMarketService> CreateAsync();
}
