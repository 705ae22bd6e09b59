namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// A client sided entity.
/// </summary>
/// <typeparam name="TData">The type of the data DTO.</typeparam>
/// <typeparam name="TQuery">The type of the query DTO.</typeparam>
/// <typeparam name="TListItem">The type of the list item DTO.</typeparam>
public interface IEntity<out TInstance, TData, in TCreate, in TQuery, TListItem> where TQuery : QueryRequest
{
    TInstance this[string name] { get; }
    TInstance this[int id] { get; }
    Task<TData> CreateAsync(TCreate item);
    Task<QueryResult<TListItem>> ListAsync();
    Task<QueryResult<TListItem>> ListAsync(TQuery queryRequest);
    Task<PortalFileDataDto> DownLoadAsync();
    Task<PortalFileDataDto> DownLoadAsync(TQuery query);
    Task<PortalFileDataDto> DownLoadAsync(TQuery query, string? format);
    MetaData Info();
}
