/*
 * Pairs a file name with its location on an FTP server; both default to empty strings.
 */
namespace BraroLio.Portal.Model;

public class FtpServerFile
{
    public string FileName { get; set; } = string.Empty;
    public string Location { get; set; } = string.Empty;
}
