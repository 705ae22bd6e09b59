using SendGrid.Helpers.Mail;

namespace BraroLio.Portal.Service;

public interface IEmailService
{

    /// <summary>
    /// Single-recipient overload; cc, bcc and reply address are single optional addresses.
    /// </summary>
    Task<string> SendEmail(EmailAddress from, EmailAddress to,
        string subject, string htmlContent,
        List<(byte[] FileContent, string ContentType, string FileName)>? attachments = null,
        EmailAddress? cc = null, EmailAddress? bcc = null,
        EmailAddress? replyAddress = null,
        string? category = null, string? trackingId = null);

    /// <summary>
    /// Email only support one sender.
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="subject"></param>
    /// <param name="htmlContent"></param>
    /// <param name="attachments"></param>
    /// <param name="cc"></param>
    /// <param name="bcc"></param>
    /// <param name="replyAddress"></param>
    /// <param name="category">This property can be used with the Mail.Send API to categorize and group mail by criteria.</param>
    /// <param name="trackingId">A tracking ID that Telegraph can include with all events it creates for this email in the StreamEventRecord.TrackingID column</param>
    /// <returns></returns>
    Task<string> SendEmail(EmailAddress from, List<EmailAddress> to,
        string subject, string htmlContent,
        List<(byte[] FileContent, string ContentType, string FileName)>? attachments = null,
        List<EmailAddress>? cc = null, List<EmailAddress>? bcc = null,
        List<EmailAddress>? replyAddress = null,
        string? category = null, string? trackingId = null);
}
