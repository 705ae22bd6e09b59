/*
 * Sends an invitation email: the invitation, org and login fill a template, which the template
 * service renders as HTML for orgCode, and an email service created for orgCode sends it to the
 * given address. Sender, subject and bcc come from that org's settings, and replies go to the
 * current entity login.
 */
using SendGrid.Helpers.Mail;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Service.ExtensionMethods;

public static class InvitationExtensions
{
    public static async Task SendInvitationEmail(this Invitation entity, InternalContext internalContext, Login login, Org org, string orgCode, string email)
    {
        var invitationTemplate = ITemplateService.InvitationTemplate.FromInvitationEntity(
            entity,
            org,
            login);

        var emailBody = internalContext.TemplateService.InviteHtml(orgCode, invitationTemplate);

        var emailsService = internalContext.EmailServiceFactory.Create(orgCode);

        await emailsService.SendEmail(
            internalContext.Settings.Org[orgCode].FromEmail,
            new EmailAddress(email),
            internalContext.Settings.Org[orgCode].InvitationEmailSubject,
            emailBody,
            replyAddress: new EmailAddress(internalContext.EntityLogin.Email, internalContext.EntityLogin.Name),
            bcc: internalContext.Settings.Org[orgCode].BccAddress);
    }
}
