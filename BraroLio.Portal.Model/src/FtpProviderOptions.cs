/*
 * Holds the settings for one FTP connection tied to a participant code: user name, password, host,
 * an active flag and a retry count. The strings default to empty and the count to zero.
 */
namespace BraroLio.Portal.Model;

public class FtpProviderOptions
{
    public string ParticipantCode { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string Host { get; set; } = string.Empty;
    public bool IsActive { get; set; }
    public int RetryCount { get; set; }
}
