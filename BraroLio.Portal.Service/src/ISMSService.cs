/*
 * Sends SMS messages either through an internal context with optional content and org code, or
 * with explicit SMSSettings.
 */
namespace BraroLio.Portal.Service;

public interface ISMSService
{
    Task<bool> SendSMS(
        InternalContext internalContext,
        string toPhoneNumber,
        string Content = "",
        string Orgcode = "");


    Task SendCustomSmsMessageAsync(SMSSettings smsSettings, string recipientPhoneNumber, string messageContent);
}
