/*
 * File contract spanning blob storage and file records. It lists files in a container folder,
 * moves a file between folders, creates a record for an incoming file and returns an int, creates
 * a record from an upload, and processes a file by name.
 */
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Response;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Taldaza.SharedModel.Interfaces;

public interface ITaldazaFile : IEntity<ITaldazaFileInstance, 
    TaldazaFileDataDto, 
    TaldazaFileUpdateDto, 
    TaldazaFileQueryDto,
    TaldazaFileItemDto>
{
    Task<TaldazaFileDataDto> CreateAsync(TaldazaFileUploadDto uploadDto);
    Task<bool> ProcessTaldazaFile(string taldazaFileName);
    Task<List<BlobStorageFileReference>> ListTaldazaFilesToProcess(string containerName, string folderName);
    Task<bool> MoveFileAsync(string containerName, string fromFolder, string toFolder, string fileName);
    Task<int> CreateIncommingTaldazaFile(string containerName, string folderName, string fileName);
}

/// <summary>
/// One stored file record.
/// </summary>
public interface ITaldazaFileInstance : IEntityInstance<
    TaldazaFileDataDto,
    TaldazaFileUpdateDto>
{
}
