/*
 * Fetches data points for a query and returns them as a DataFrame.
 */
using System.Threading.Tasks;

namespace BraroLio.Portal.Model.Interface
{
    public interface IDataPoint
    {
        Task<DataFrame> ListAsync(DataPointQueryDto dataPointQueryDto);
    }
}
