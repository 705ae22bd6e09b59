/*
 * Holds the FileRequestType, OrgId and UserId that are handed to a file request handler.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service.OrgServices.Files;

public class GenerateFileRequest
{
    public FileRequestType FileRequestType { get; set; }
    public int OrgId { get; set; }
    public int UserId { get; set; }
}
