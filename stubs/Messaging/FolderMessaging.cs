// STAND-IN: replaces the e-mail provider (SendGrid) and the SMS provider, which cannot be reached
// here. Every message is written as one file into a folder (setting Messaging:Folder; start.sh
// uses data/messages, default: "messages" under the temp folder), one sub-folder per org, so a run can be checked by reading what was "sent".
// The SMS provider's verification (a code sent to a number, then the typed code checked) is kept in memory.
using System.Collections.Concurrent;
using System.Security.Cryptography;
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
    // The codes sent and not yet checked, by org and number (the provider keeps them across requests).
    private readonly ConcurrentDictionary<string, string> _codes = new();

    public ISMSService Create(string orgCode) => new FolderSmsService(folder, orgCode, _codes);
}

/// <summary>
/// SendSMS is the provider's verification: with no content it sends the number a new six-digit code;
/// with a content it checks that content against the code last sent to the number (true once, then
/// the code is used up).
/// </summary>
public class FolderSmsService(MessageFolder folder, string orgCode, ConcurrentDictionary<string, string> codes) : ISMSService
{
    // Dashes and spaces are taken out of the number before it is "sent".
    private static string Number(string phoneNumber) => phoneNumber.Replace("-", string.Empty).Replace(" ", string.Empty);

    public Task<bool> SendSMS(InternalContext internalContext, string toPhoneNumber, string Content = "", string Orgcode = "")
    {
        var org = string.IsNullOrEmpty(Orgcode) ? orgCode : Orgcode;
        var key = $"{org}|{Number(toPhoneNumber)}";
        if (!string.IsNullOrEmpty(Content))
            return Task.FromResult(codes.TryGetValue(key, out var sent) && sent == Content.Trim() && codes.TryRemove(key, out _));
        var code = RandomNumberGenerator.GetInt32(1_000_000).ToString("000000");
        codes[key] = code;
        folder.Write(org, "sms", $"To: {Number(toPhoneNumber)}\n\nYour verification code is {code}");
        return Task.FromResult(true);
    }

    public Task SendCustomSmsMessageAsync(SMSSettings smsSettings, string recipientPhoneNumber, string messageContent)
    {
        folder.Write(orgCode, "sms", $"To: {Number(recipientPhoneNumber)}\nService: {smsSettings.ServiceID}\n\n{messageContent}");
        return Task.CompletedTask;
    }
}
