/*
 * FTP connection settings for one participant. New instances default to active, with IsEncrypted
 * false and empty host and credential strings.
 */
namespace BraroLio.Settlements.Model;

public class FtpConfig
{
    public string ParticipantCode { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public bool IsActive { get; set; } = true;
    public string Host { get; set; } = string.Empty;
    public bool IsEncrypted { get; set; }
    public DateTime CreatedUtc { get; set; }
}
