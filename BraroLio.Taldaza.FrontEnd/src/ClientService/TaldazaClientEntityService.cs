using Common.Interfaces;
using FluentValidation;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Taldaza.SharedModel.Exceptions;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// Base for collection calls on one Taldaza entity, under "api/org/{orgCode}/taldaza/{EntityName}":
/// create, list, download and metadata. A null or missing query falls back to a new one. A DTO is
/// validated before it is sent where the entity names a validator.
/// </summary>
public abstract class TaldazaClientEntityService<TInstance, TData, TCreate, TQuery, TItem>
    : IEntity<TInstance, TData, TCreate, TQuery, TItem>
    where TQuery : QueryRequest, new()
{
    protected readonly IHttpClientService HttpClient;
    protected readonly string OrgCode;

    protected TaldazaClientEntityService(IHttpClientService httpClient, string orgCode)
    {
        HttpClient = httpClient;
        OrgCode = orgCode;
    }

    public abstract string EntityName { get; }

    public virtual string Api => $"api/org/{OrgCode}/taldaza/{EntityName}";

    protected virtual IValidator<TCreate>? CreateValidator => null;
    protected virtual IValidator<TQuery>? QueryValidator => null;
    protected virtual IValidator<TQuery>? DownloadValidator => null;

    public abstract TInstance this[string name] { get; }
    public abstract TInstance this[int id] { get; }

    public virtual async Task<TData> CreateAsync(TCreate item)
    {
        if (CreateValidator != null) await ValidationHelper.ValidateDto(item, CreateValidator);
        return await HttpClient.PostAsync<TCreate, TData>(Api, item).OrRefused();
    }

    public async Task<QueryResult<TItem>> ListAsync()
    {
        return await ListAsync(new TQuery());
    }

    public virtual async Task<QueryResult<TItem>> ListAsync(TQuery queryRequest)
    {
        queryRequest ??= new TQuery();
        if (QueryValidator != null) await ValidationHelper.ValidateDto(queryRequest, QueryValidator);
        return await HttpClient.GetAsync<QueryResult<TItem>>(Api + queryRequest.ReadQueryRequest().ToQueryString());
    }

    public async Task<PortalFileDataDto> DownLoadAsync()
    {
        return await DownLoadAsync(new TQuery());
    }

    public async Task<PortalFileDataDto> DownLoadAsync(TQuery query)
    {
        return await DownLoadAsync(query, null);
    }

    /// <summary>
    /// A blank format is left out, so the server uses its default format.
    /// </summary>
    public virtual async Task<PortalFileDataDto> DownLoadAsync(TQuery query, string? format)
    {
        query ??= new TQuery();
        if (DownloadValidator != null) await ValidationHelper.ValidateDto(query, DownloadValidator);
        var qsb = query.ReadQueryRequest();
        if (!string.IsNullOrWhiteSpace(format)) qsb.Add("format", format);
        return await HttpClient.GetAsync<PortalFileDataDto>(Api + "/download" + qsb.ToQueryString());
    }

    public virtual MetaData Info()
    {
        // Blocks the calling thread until the info response arrives, as the interface is synchronous.
        return HttpClient.GetAsAnonymousAsync<MetaData>(Api + "/info").GetAwaiter().GetResult();
    }
}

/// <summary>
/// Base for calls on one Taldaza entity record, addressed by id or name:
/// "api/org/{orgCode}/taldaza/{EntityName}/{name}".
/// </summary>
public abstract class TaldazaClientEntityInstanceService<TData, TUpdate> : IEntityInstance<TData, TUpdate>
{
    protected readonly IHttpClientService HttpClient;
    protected readonly string OrgCode;
    protected readonly string Name;

    protected TaldazaClientEntityInstanceService(IHttpClientService httpClient, string orgCode, int id)
        : this(httpClient, orgCode, $"{id}")
    {
        if (id <= 0)
            throw new ValidationException("Id must be greater than 0");
    }

    protected TaldazaClientEntityInstanceService(IHttpClientService httpClient, string orgCode, string name)
    {
        HttpClient = httpClient;
        OrgCode = orgCode;
        Name = name;
    }

    public abstract string EntityName { get; }

    /// <summary>
    /// The name is path-encoded so spaces or slashes in it cannot split or change the route.
    /// </summary>
    public virtual string Api => $"api/org/{OrgCode}/taldaza/{EntityName}/{Uri.EscapeDataString(Name).Replace(".", "%2E")}";

    protected virtual IValidator<TUpdate>? UpdateValidator => null;

    public virtual async Task<TData> DataAsync()
    {
        return await HttpClient.GetAsync<TData>(Api);
    }

    public virtual async Task<TData> UpdateAsync(TUpdate item)
    {
        if (UpdateValidator != null) await ValidationHelper.ValidateDto(item, UpdateValidator);
        return await HttpClient.PutAsync<TUpdate, TData>(Api, item).OrRefused();
    }

    public virtual async Task DeleteAsync()
    {
        await HttpClient.DeleteAsync(Api);
    }
}

/// <summary>
/// IHttpClientService answers null when the server refuses a request; a create or update throws
/// then, so the page's catch shows the refusal instead of taking null for the record.
/// </summary>
internal static class TaldazaClientAnswer
{
    public static async Task<T> OrRefused<T>(this Task<T> answer) =>
        await answer ?? throw new BraroLioTaldazaInvalidOperation("The Taldaza service refused the request.");
}
