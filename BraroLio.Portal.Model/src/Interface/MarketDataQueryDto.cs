using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// The query parameters for a simple market data query
    /// </summary> 
	public class MarketDataQueryDto : QueryRequest
    {
    }
}
