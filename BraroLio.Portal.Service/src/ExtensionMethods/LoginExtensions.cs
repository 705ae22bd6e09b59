using System.Net;
using SendGrid.Helpers.Mail;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Service.Resolvers;

namespace BraroLio.Portal.Service.ExtensionMethods;

public static class LoginExtensions
{
    /// <summary>
    /// Sends the verification codes ProcessLoginUpdate made: the e-mail code as a link to the login
    /// service's verify route (LoginService.VerifyEmailLink), the mobile code by SMS. The portal's
    /// own org ("core") settings send them, as a login belongs to no one org.
    /// </summary>
    public static async Task SendVerificationCodes(this Login login, InternalContext internalContext, bool emailChanged, bool mobileChanged)
    {
        var orgCode = Core.CoreOrgCode;
        if (emailChanged && !string.IsNullOrEmpty(login.Email))
        {
            var link = internalContext.GetService<IHostResolver>().GetBaseUrl().TrimEnd('/') +
                       "/api/core/Login/verify/" + Uri.EscapeDataString(login.EmailVerificationCode);
            var html = $"<p>Please confirm {WebUtility.HtmlEncode(login.Email)} as your e-mail address: " +
                       $"<a href=\"{link}\">verify the e-mail address</a> (within 24 hours).</p>" +
                       $"<p>Code: {WebUtility.HtmlEncode(login.EmailVerificationCode)}</p>";
            await internalContext.EmailServiceFactory.Create(orgCode).SendEmail(
                internalContext.Settings.Org[orgCode].FromEmail,
                new EmailAddress(login.Email, login.Name),
                "Verify your e-mail address",
                internalContext.TemplateService.HtmlEmail(orgCode, html));
        }
        if (mobileChanged && !string.IsNullOrEmpty(login.Mobile))
        {
            // SendSMS is the provider's own code check (the buy order's); a message of ours goes as a custom one.
            await internalContext.SMSServiceFactory.Create(orgCode).SendCustomSmsMessageAsync(
                await internalContext.OrgSettingFinder.SMSSettingsAsync(orgCode), login.Mobile,
                $"Your verification code is {login.MobileVerificationCode}");
        }
    }
}
