/*
 * Sends file requests for one organisation to the portal web API. Besides the shared entity
 * operations, the list client uploads file data, asks the server to process a named file, and
 * lists, moves and registers files by container and folder. Every text value placed in a query
 * string goes through Uri.EscapeDataString, which throws ArgumentNullException on null, so none of
 * those arguments may be null.
 */
using Common.Interfaces;
using FluentValidation;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model.Models.FileRequests;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Interfaces;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// Taldaza files: "api/org/{orgCode}/taldaza/file". An upload carries its data as text in the body.
/// </summary>
public class TaldazaFileClient(IHttpClientService httpClient, string orgCode)
    : TaldazaClientEntityService<ITaldazaFileInstance, TaldazaFileDataDto, TaldazaFileUpdateDto, TaldazaFileQueryDto,
        TaldazaFileItemDto>(httpClient, orgCode), ITaldazaFile
{
    public override string EntityName => "file";

    /// <summary>
    /// The create check here is typed on the update DTO, the same type the instance client's
    /// UpdateValidator uses.
    /// </summary>
    protected override IValidator<TaldazaFileUpdateDto> CreateValidator => new TaldazaFileUpdateDtoValidator();
    protected override IValidator<TaldazaFileQueryDto> QueryValidator => new TaldazaFileQueryRequestValidator();
    protected override IValidator<TaldazaFileQueryDto> DownloadValidator => new TaldazaFileDownLoadQueryValidator();

    public override ITaldazaFileInstance this[string name] => new TaldazaFileInstanceClient(HttpClient, OrgCode, name);
    public override ITaldazaFileInstance this[int id] => new TaldazaFileInstanceClient(HttpClient, OrgCode, id);

    public async Task<TaldazaFileDataDto> CreateAsync(TaldazaFileUploadDto uploadDto)
    {
        await ValidationHelper.ValidateDto(uploadDto, new TaldazaFileUploadDtoValidator());
        // Validation is awaited first; the POST result then passes through OrRefused before it is
        // returned.
        return await HttpClient.PostAsync<TaldazaFileUploadDto, TaldazaFileDataDto>(Api + "/upload", uploadDto).OrRefused();
    }

    public async Task<bool> ProcessTaldazaFile(string taldazaFileName)
    {
        return await HttpClient.PostAsync<bool>($"{Api}/process?fileName={Uri.EscapeDataString(taldazaFileName)}");
    }

    public async Task<List<BlobStorageFileReference>> ListTaldazaFilesToProcess(string containerName, string folderName)
    {
        return await HttpClient.GetAsync<List<BlobStorageFileReference>>(
            $"{Api}/toprocess?containerName={Uri.EscapeDataString(containerName)}&folderName={Uri.EscapeDataString(folderName)}");
    }

    public async Task<bool> MoveFileAsync(string containerName, string fromFolder, string toFolder, string fileName)
    {
        // The route is two interpolated strings joined by '+'; the second starts with '&', so
        // fromFolder and toFolder stay separate parameters.
        return await HttpClient.PostAsync<bool>(
            $"{Api}/move?containerName={Uri.EscapeDataString(containerName)}&fromFolder={Uri.EscapeDataString(fromFolder)}" +
            $"&toFolder={Uri.EscapeDataString(toFolder)}&fileName={Uri.EscapeDataString(fileName)}");
    }

    public async Task<int> CreateIncommingTaldazaFile(string containerName, string folderName, string fileName)
    {
        // Only this one of the file routes returns an int rather than a bool, list or DTO.
        return await HttpClient.PostAsync<int>(
            $"{Api}/incoming?containerName={Uri.EscapeDataString(containerName)}&folderName={Uri.EscapeDataString(folderName)}" +
            $"&fileName={Uri.EscapeDataString(fileName)}");
    }
}

/// <summary>
/// Single-file client; it takes either an id or a name and checks updates with the same validator
/// type the list client uses for creates.
/// </summary>
public class TaldazaFileInstanceClient : TaldazaClientEntityInstanceService<TaldazaFileDataDto, TaldazaFileUpdateDto>,
    ITaldazaFileInstance
{
    public TaldazaFileInstanceClient(IHttpClientService httpClient, string orgCode, int id) : base(httpClient, orgCode, id) { }
    public TaldazaFileInstanceClient(IHttpClientService httpClient, string orgCode, string name) : base(httpClient, orgCode, name) { }

    public override string EntityName => "file";
    protected override IValidator<TaldazaFileUpdateDto> UpdateValidator => new TaldazaFileUpdateDtoValidator();
}
