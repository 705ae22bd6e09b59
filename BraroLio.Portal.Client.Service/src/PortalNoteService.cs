/*
 * Lists the notes of one organisation and hands out per-note clients, on top of
 * ClientEntityService with the org code passed to the base. ListAsync fills in an empty query when
 * none is given, validates it, turns it into query parameters and requests the org's Note path.
 * The int indexer returns a NoteInstance. That instance runs GET, PUT and DELETE on its note's
 * path and validates an update body before sending it.
 */
using Common.Exceptions;
using Common.Interface;
using Common.Interfaces;
using System.Linq;
using System.Threading.Tasks;
using System;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalNoteService : ClientEntityService<
    NoteDataDto, NoteCreateDto, NoteCreateDtoValidator,
    NoteCreateDto, NoteCreateDtoValidator, 
    NoteQueryDto, NoteQueryDtoValidator, NoteItemDto>, INote
{
    public PortalNoteService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
    {

    }

    public INoteInstance this[string name] => throw new NotImplementedException();

    public INoteInstance this[int id] => new NoteInstance(_httpClient, _orgCode, id);

    public override string EntityName => "note";

    public override async Task<QueryResult<NoteItemDto>> ListAsync(NoteQueryDto? queryRequest)
    {
        // A null request becomes an empty NoteQueryDto, so validation and query building always
        // have an object to work on.
        queryRequest ??= new NoteQueryDto();

        await queryRequest.ValidateDto(new NoteQueryDtoValidator());

        var query = queryRequest?.ReadQueryRequest();

        if (queryRequest?.EntityRefList != null)
        {
            query?.Add("EntityRefList", "1");
            // Each entity reference is added under the same EntityRefList key, one parameter per
            // entry, in list order.
            for (var i = 0; i < queryRequest.EntityRefList.Count(); i++)
            {
                query?.Add("EntityRefList", queryRequest.EntityRefList[i]);
            }
        };
        
        // Only the org code and the query string vary in this URL; with no parameters the bare
        // Note path is requested.
        return await _httpClient.GetAsync<QueryResult<NoteItemDto>>($"/api/org/{_orgCode}/Note{query?.ToQueryString()}");
    }
}

public class NoteInstance : INoteInstance
{
    private readonly IHttpClientService _httpClient;
    private readonly int _noteId;
    private readonly string _orgCode;

    /// <summary>
    /// Unlike PortalNoteInstance, this constructor accepts any note id, including zero or negative
    /// ones.
    /// </summary>
    public NoteInstance(IHttpClientService httpClient, string orgCode, int noteId)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
        _noteId = noteId;
    }

    public async Task<NoteDataDto> DataAsync()
    {
        return await _httpClient.GetAsync<NoteDataDto>($"api/org/{_orgCode}/Note/{_noteId}");
    }

    public async Task DeleteAsync()
    {
        await _httpClient.DeleteAsync($"api/org/{_orgCode}/Note/{_noteId}");
    }

    public async Task<NoteDataDto> UpdateAsync(NoteUpdateDto item)
    {
        // Validation is awaited before the PUT is built, so it completes before any request goes
        // out.
        await item.ValidateDto(new NoteUpdateDtoValidator());

        return await _httpClient.PutAsync<NoteUpdateDto, NoteDataDto>(
            $"api/org/{_orgCode}/Note/{_noteId}", item);
    }
}
