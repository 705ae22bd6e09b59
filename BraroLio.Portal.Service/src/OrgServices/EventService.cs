/*
 * Lists event log entries, either across all orgs or for one org code, with a permission check
 * that depends on whose events are asked for. ListAsync validates the request with one of two
 * validators, projects events to item DTOs and filters them by user, text, date range and level.
 * It then optionally counts, sorts newest first or by a dynamic order string, and pages.
 * ProcessDownLoad rebuilds a request from a file request's JSON parameters, marks it as a download
 * and runs it through ListAsync for the context's org. Single events come through the integer
 * indexer, while name lookup and create throw.
 */
using System.Linq.Dynamic.Core;
using System.Text.Json;

using Common.Exceptions;

using FluentValidation;

using Microsoft.EntityFrameworkCore;

using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices;

/// <summary>
/// Event log listing; the one-argument constructor is unscoped, the other restricts to one org
/// code.
/// </summary>
internal class EventService : IEvent
{
    /// <summary>
    /// Base query chosen by the constructor; every ListAsync filter composes onto it.
    /// </summary>
    private readonly IQueryable<EventLog> _eventList;
    private readonly InternalContext _internalContext;

    /// <summary>
    /// Unscoped: events of every org.
    /// </summary>
    internal EventService(InternalContext internalContext)
    {
        _internalContext = internalContext;
        _eventList = _internalContext.CoreRepo.Events.Items.AsNoTracking();
    }

    internal EventService(InternalContext internalContext, string orgCode)
    {
        _internalContext = internalContext;
        _eventList = _internalContext.CoreRepo.Events.Items.Where(x => x.OrgCode == orgCode).AsNoTracking();
    }

    public IEventInstance this[string name] => throw new NotSupportedException();

    public IEventInstance this[int id] => new EventServiceInstance(id, _internalContext);

    public Task<EventDataDto> CreateAsync(EventUpdateDto item)
    {
        throw new NotSupportedException();
    }

    public MetaData Info()
    {
        return new MetaData { EntityName = "EventLog", FileFormats = ["csv"] };
    }

    public async Task<QueryResult<EventItemDto>> ListAsync(EventQueryDto queryRequest)
    {
        queryRequest ??= new EventQueryDto();

        var result = new QueryResult<EventItemDto>
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };

        var userServiceDto = _internalContext.UserItemDto;
        var login = _internalContext.EntityLogin;

        // Asking for another user's events, or everyone's, needs full permissions; asking for
        // your own only needs an active user and login.
        if (string.IsNullOrEmpty(queryRequest.UserIdentifier) ||
            !login.UserIdentifier.Equals(queryRequest.UserIdentifier, StringComparison.OrdinalIgnoreCase))
        {
            _internalContext.ValidatePermissions(); // User without permissions cannot see other users events
        }
        else if (userServiceDto.IsActive == false || login.Status != LoginStatus.Active)
        {
            // Self-query path: the identifier matched the login ignoring case, yet an inactive
            // user or a non-active login is refused outright, without going through
            // ValidatePermissions.
            throw new AlsalioAccessDeniedException();
        }

        //Validate the query parameters
        if (queryRequest.IsDownLoad())
            new EventDownLoadQueryValidator().ValidateAndThrow(queryRequest);
        else
        {
            // Downloads, flagged by SetDownload in ProcessDownLoad, get their own validator.
            // ValidateAndThrow raises a FluentValidation ValidationException, ending the call
            // before any query runs.
            new EventQueryRequestValidator().ValidateAndThrow(queryRequest);
        }

        var query = EventItemDto.Select(_eventList).AsNoTracking();

        // Apply where clause here. 
        var filtered = ApplyFilter(query, queryRequest);

        // TotalCount covers all filtered rows, not just the returned page.
        if (queryRequest.NoCount == false)
        {
            result.TotalCount = await filtered.CountAsync();
        }

        // CountOnly returns with Items unset. Otherwise rows are sorted newest TimeStamp first, or
        // by the OrderBy string parsed by System.Linq.Dynamic.Core (for example "Level desc"),
        // then paged.
        if (queryRequest.CountOnly)
        {
            return result;
        }

        // Do not hit db if CountOnly==true.
        result.Items = await (string.IsNullOrWhiteSpace(queryRequest.OrderBy)
                ? filtered.OrderByDescending(x => x.TimeStamp)
                : filtered.OrderBy(queryRequest.OrderBy))
            .Skip(result.Skip())
            .Take(result.Take()).ToListAsync();

        return result;
    }


    public Task<QueryResult<EventItemDto>> ListAsync()
    {
        // Passes a fresh request, which ListAsync treats the same as null.
        EventQueryDto query = new EventQueryDto();
        return ListAsync(query);
    }

    /// <summary>
    /// Returns only the listed items and builds no file. Paging from the stored PageSize/PageNum
    /// still applies, and a count query runs unless NoCount is set.
    /// </summary>
    internal static async Task<List<EventItemDto>> ProcessDownLoad(FileRequestItem fileRequestItem,
        InternalContext internalContext)
    {
        // Built for the context's org, so only its events are listed; ListAsync still runs the
        // permission and validation checks.
        EventService service = new EventService(internalContext, internalContext.EntityOrg.OrgCode);

        //request params are in the format of a json string. Validation occurs in the service layer
        var fileRequestParametersJson = fileRequestItem.FileRequestParametersJson ?? string.Empty;
        // Empty or whitespace parameters, or the JSON literal null, give a default request;
        // malformed JSON lets JsonException propagate.
        EventQueryDto queryRequest = !string.IsNullOrWhiteSpace(fileRequestParametersJson)
            ? JsonSerializer.Deserialize<EventQueryDto>(fileRequestParametersJson) ?? new EventQueryDto()
            : new EventQueryDto();

        // Must happen before ListAsync so the download validator is chosen.
        queryRequest.SetDownload();

        var queryResult = await service.ListAsync(queryRequest);
        return queryResult.Items;
    }

    /// <summary>
    /// Each filter is added only when its field is set, and all added filters combine with AND.
    /// </summary>
    internal static IQueryable<EventItemDto> ApplyFilter(IQueryable<EventItemDto> source, EventQueryDto query)
    {
        if (!string.IsNullOrEmpty(query.UserIdentifier))
        {
            source = source.Where(x => x.UserIdentifier == query.UserIdentifier); // Filter by exact match
        }

        if (!string.IsNullOrEmpty(query.Search))
        {
            // A row is kept when any of entity, event id as text, description, login user or org
            // code contains the search, so "42" keeps event 4213.
            var search = query.Search.ToLowerInvariant();
            source = source.Where(x =>
                (x.Entity != null && x.Entity.Contains(search)) ||
                x.EventId.ToString().Contains(search) ||
                (x.Description != null && x.Description.Contains(search)) ||
                (x.LoginUser != null && x.LoginUser.Contains(search)) ||
                (x.OrgCode != null && x.OrgCode.Contains(search) || false));
        }

        // Filter by date range
        if (!string.IsNullOrEmpty(query.FromDate) && !string.IsNullOrEmpty(query.ToDate))
        {
            // The range applies only when both dates are given and both parse; a missing or
            // unparsable date silently drops the range filter. Both bounds are inclusive against
            // the timestamp's date part.
            if (DateTime.TryParse(query.FromDate, out DateTime fromDate) &&
                DateTime.TryParse(query.ToDate, out DateTime toDate))
            {
                source = source.Where(a =>
                    a.TimeStamp.Date >= fromDate && a.TimeStamp.Date <= toDate);
            }
        }

        // Level is a substring match, not equality.
        if (!string.IsNullOrEmpty(query.Level))
            source = source.Where(x => x.Level != null && x.Level.Contains(query.Level));

        return source;
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(EventQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(EventQueryDto query, string? format) => throw new NotImplementedException();
}
