/*
 * Holds an uploaded file's bytes, name and content type, which must be set when the object is
 * created, plus a size that defaults to zero and is never computed from Bytes.
 */
using Microsoft.AspNetCore.Http;

namespace BraroLio.Portal.Model;

public class FormFile
{
    public required byte[] Bytes { get; set; }
    public required string FileName { get; set; }
    public required string ContentType { get; set; }
    public long SizeBytes { get; set; } = 0;
}
