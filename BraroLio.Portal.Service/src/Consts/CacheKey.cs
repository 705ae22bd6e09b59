/*
 * Holds a constant cache key string named for wholesale RRP prices.
 */
namespace BraroLio.Portal.Service.Consts
{
    public class CacheKey
    {
        public const string WholeSaleRRP_CacheKey = "Key_WholesalePrices_RRP";
    }
}
