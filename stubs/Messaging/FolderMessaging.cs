// STAND-IN: replaces the e-mail provider (SendGrid) and the SMS provider, which cannot be reached
// here. Every message is written as one file into a folder (setting Messaging:Folder; start.sh
// uses data/messages, default: "messages" under the temp folder), one sub-folder per org, so a run can be checked by reading what was "sent".
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SendGrid.Helpers.Mail;
using BraroLio.Portal.Service;

namespace BraroLio.Stubs.Messaging;

public static class MessagingServiceCollectionExtensions
{
    public static IServiceCollection AddFolderMessaging(this IServiceCollection services, IConfiguration config)
    {
        var root = config["Messaging:Folder"];
        var folder = new MessageFolder(string.IsNullOrWhiteSpace(root) ? Path.Combine(Path.GetTempPath(), "messages") : root);
        services.AddSingleton(folder);
        services.AddSingleton<IEmailServiceFactory, FolderEmailServiceFactory>();
        services.AddSingleton<ISMSServiceFactory, FolderSmsServiceFactory>();
        return services;
    }
}

/// <summary>
/// Writes each message to its own file; the file name (without extension) is the message id.
/// </summary>
public class MessageFolder(string root)
{
    public string Root { get; } = Path.GetFullPath(root);

    public string Write(string orgCode, string kind, string text, List<(byte[] FileContent, string ContentType, string FileName)>? attachments = null)
    {
        var folder = Path.Combine(Root, string.IsNullOrWhiteSpace(orgCode) ? "_" : orgCode);
        Directory.CreateDirectory(folder);
        var id = $"{DateTime.UtcNow:yyyyMMdd-HHmmss-fff}-{kind}-{Guid.NewGuid():N}"[..40];
        File.WriteAllText(Path.Combine(folder, id + ".txt"), text);
        foreach (var attachment in attachments ?? [])
            File.WriteAllBytes(Path.Combine(folder, $"{id}-{Path.GetFileName(attachment.FileName)}"), attachment.FileContent);
        return id;
    }
}

public class FolderEmailServiceFactory(MessageFolder folder) : IEmailServiceFactory
{
    public IEmailService Create(string orgCode) => new FolderEmailService(folder, orgCode);
}

public class FolderEmailService(MessageFolder folder, string orgCode) : IEmailService
{
    private static List<EmailAddress>? List(EmailAddress? address) => address is null ? null : [address];

    public Task<string> SendEmail(EmailAddress from, EmailAddress to, string subject, string htmlContent,
        List<(byte[] FileContent, string ContentType, string FileName)>? attachments = null,
        EmailAddress? cc = null, EmailAddress? bcc = null, EmailAddress? replyAddress = null,
        string? category = null, string? trackingId = null) =>
        SendEmail(from, [to], subject, htmlContent, attachments, List(cc), List(bcc), List(replyAddress), category, trackingId);

    public Task<string> SendEmail(EmailAddress from, List<EmailAddress> to, string subject, string htmlContent,
        List<(byte[] FileContent, string ContentType, string FileName)>? attachments = null,
        List<EmailAddress>? cc = null, List<EmailAddress>? bcc = null, List<EmailAddress>? replyAddress = null,
        string? category = null, string? trackingId = null)
    {
        static string Join(List<EmailAddress>? addresses) =>
            string.Join(", ", (addresses ?? []).Where(a => !string.IsNullOrEmpty(a?.Email)).Select(a => $"{a.Name} <{a.Email}>".Trim()));
        var text = new StringBuilder()
            .AppendLine($"From: {Join([from])}")
            .AppendLine($"To: {Join(to)}")
            .AppendLine($"Cc: {Join(cc)}")
            .AppendLine($"Bcc: {Join(bcc)}")
            .AppendLine($"Reply-To: {Join(replyAddress)}")
            .AppendLine($"Subject: {subject}")
            .AppendLine($"Category: {category}")
            .AppendLine($"Tracking-Id: {trackingId}")
            .AppendLine()
            .Append(htmlContent)
            .ToString();
        return Task.FromResult(folder.Write(orgCode, "email", text, attachments));
    }
}

public class FolderSmsServiceFactory(MessageFolder folder) : ISMSServiceFactory
{
    public ISMSService Create(string orgCode) => new FolderSmsService(folder, orgCode);
}

public class FolderSmsService(MessageFolder folder, string orgCode) : ISMSService
{
    // Dashes and spaces are taken out of the number before it is "sent".
    private static string Number(string phoneNumber) => phoneNumber.Replace("-", string.Empty).Replace(" ", string.Empty);

    public Task<bool> SendSMS(InternalContext internalContext, string toPhoneNumber, string Content = "", string Orgcode = "")
    {
        folder.Write(string.IsNullOrEmpty(Orgcode) ? orgCode : Orgcode, "sms", $"To: {Number(toPhoneNumber)}\n\n{Content}");
        return Task.FromResult(true);
    }

    public Task SendCustomSmsMessageAsync(SMSSettings smsSettings, string recipientPhoneNumber, string messageContent)
    {
        folder.Write(orgCode, "sms", $"To: {Number(recipientPhoneNumber)}\nService: {smsSettings.ServiceID}\n\n{messageContent}");
        return Task.CompletedTask;
    }
}
