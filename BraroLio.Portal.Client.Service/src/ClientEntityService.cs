/*
 * Base for collection-level services of one entity type in an organisation. Create, list, download
 * and info calls all target Api, which a derived class may override. Create checks the item with a
 * new TCreateValidator before POSTing. List and download check a query DTO, turn it into
 * query-string pairs and append them to the route. The new() constraints let every validator and
 * default query be created per call instead of being passed in.
 */
using Common.Interfaces;
using FluentValidation;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public abstract class ClientEntityService<TDataDto, TCreateDto, TCreateValidator, TUpdateDto, TUpdateValidator, TQueryDto,
    TQueryDtoValidator, TItemDto>
    where TCreateValidator : AbstractValidator<TCreateDto>, new()
    where TUpdateValidator : AbstractValidator<TUpdateDto>, new()
    where TQueryDto : QueryRequest, new()
    where TQueryDtoValidator : AbstractValidator<TQueryDto>, new()
{
    internal readonly IHttpClientService _httpClient;
    internal readonly string _orgCode;

    public abstract string EntityName { get; }

    /// <summary>
    /// The constructor is internal, so only classes in this assembly can derive from this base.
    /// </summary>
    internal ClientEntityService(IHttpClientService httpClient, string orgCode)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
    }

    /// <summary>
    /// Example: org "org1" and entity "invoice" give api/org/org1/invoice.
    /// </summary>
    public virtual string Api => "api/org/" + _orgCode + "/" + EntityName;

    public virtual async Task<TDataDto> CreateAsync(TCreateDto item)
    {
        await ValidationHelper.ValidateDto(item, new TCreateValidator());
        return await _httpClient.PostAsync<TCreateDto, TDataDto>(Api, item);
    }

    /// <summary>
    /// The overloads all end in the three-argument version. No query becomes a default TQueryDto,
    /// and no format becomes null.
    /// </summary>
    public async Task<PortalFileDataDto> DownLoadAsync()
    {
        return await DownLoadAsync(new TQueryDto());
    }

    public async Task<PortalFileDataDto> DownLoadAsync(TQueryDto query)
    {
        return await DownLoadAsync(query, null);
    }

    /// <summary>
    ///     Download with custom format
    /// </summary>
    public virtual async Task<PortalFileDataDto> DownLoadAsync(TQueryDto queryRequest, string? format)
    {
        // This also covers a null query passed straight to this overload, so validation and
        // ReadQueryRequest always get an object.
        queryRequest ??= new TQueryDto();
        await ValidationHelper.ValidateDto(queryRequest, new TQueryDtoValidator());
        var qsb = queryRequest.ReadQueryRequest();

        // A null, empty or whitespace format adds no pair. A format such as "csv" adds format=csv
        // to the query string.
        if (!string.IsNullOrWhiteSpace(format)) qsb.Add("format", format);

        return await _httpClient.GetAsync<PortalFileDataDto>(Api + "/download" + qsb.ToQueryString());
    }

    public virtual MetaData Info()
    {
        // Blocks the calling thread until the anonymous GET completes. GetResult rethrows the
        // original exception rather than an AggregateException.
        return _httpClient.GetAsAnonymousAsync<MetaData>(Api + "/info").GetAwaiter().GetResult();
    }

    public virtual async Task<QueryResult<TItemDto>> ListAsync()
    {
        return await ListAsync(new TQueryDto());
    }

    public virtual async Task<QueryResult<TItemDto>> ListAsync(TQueryDto queryRequest)
    {
        queryRequest ??= new TQueryDto();
        await ValidationHelper.ValidateDto(queryRequest, new TQueryDtoValidator());
        var qsb = queryRequest.ReadQueryRequest();
        // The list route is Api itself plus the query string, while download inserts /download
        // before it.
        return await _httpClient.GetAsync<QueryResult<TItemDto>>(Api + qsb.ToQueryString());
    }
}
