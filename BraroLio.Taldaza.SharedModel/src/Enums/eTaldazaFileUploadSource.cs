/*
 * Upload source; JobSystem is 0, so an unset value reads as JobSystem.
 */
namespace BraroLio.Taldaza.SharedModel.Enums ;

public enum eTaldazaFileUploadSource
{
    JobSystem = 0,
    UserUpload = 1,
}
