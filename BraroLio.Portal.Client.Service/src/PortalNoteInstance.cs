/*
 * Reads, updates and deletes one note of an organisation via GET, PUT and DELETE on the org's Note
 * path. It uses the org code and note id fixed at construction.
 */
using Common.Exceptions;
using Common.Interface;
using Common.Interfaces;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

internal class PortalNoteInstance : INoteInstance
{
    private readonly IHttpClientService _httpClient;
    private readonly string _orgCode;
    private readonly int _noteId;

    public PortalNoteInstance(IHttpClientService httpClient, string orgCode, int noteId)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;

        // An id of 0 or -3, for example, throws AlsalioInvalidReferenceException from the
        // constructor, so any instance that exists carries a positive id. The org code is stored
        // before this check and is not checked itself.
        if (noteId <= 0)
        {
            throw new AlsalioInvalidReferenceException($"Invalid note id : {noteId}", null);
        }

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
        return await _httpClient.PutAsync<NoteUpdateDto, NoteDataDto>(
            $"api/org/{_orgCode}/Note/{_noteId}", item);
    }
}
