/*
 * Read-only instance that returns its data asynchronously on request.
 */
namespace BraroLio.Settlements.Model.Interfaces
{
    public interface ISettlementReadOnlyInstance<TData>
    {
        Task<TData> DataAsync();
    }
}
