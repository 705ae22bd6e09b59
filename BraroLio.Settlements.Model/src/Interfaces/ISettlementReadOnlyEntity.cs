/*
 * Generic read-only contract: fetch an instance by name or id, list items with or without a query,
 * download as a file with optional query and format, and read metadata.
 */
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces
{
    public interface ISettlementReadOnlyEntity<TInstance, TData, TQuery,TListItem> where TQuery : QueryRequest
    {
        TInstance this[string name] { get; }
        TInstance this[int id] { get; }
        Task<QueryResult<TListItem>> ListAsync(TQuery queryRequest);
        Task <PortalFileDataDto> DownLoadAsync();
        Task<PortalFileDataDto> DownLoadAsync(TQuery query);           
        Task<PortalFileDataDto> DownLoadAsync(TQuery query, string format);
        Task<QueryResult<TListItem>> ListAsync();
        MetaData Info();

    }
}
