/*
 * Renders the portal's e-mails by replacing placeholders with the public properties of a model,
 * found by reflection. Builders that carry the shared footer first call WithOrg, which copies the
 * org's support fields into the model. The alert e-mail nests its output: event rows rendered by
 * AlertEventHtml go unencoded into a section's {{{Events}}}, and the sections go into
 * {{{AlertSections}}}. GetAlertNotificationTemplate renders nothing and returns the model as JSON.
 */
using System.Globalization;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Models;
using static BraroLio.Portal.Service.ITemplateService;

namespace BraroLio.Portal.Service;

/// <summary>
/// The portal's e-mail templates in their plainest HTML. A template names the model's properties as
/// {{Name}} (HTML-encoded) or {{{Name}}} (already HTML, such as rendered alert sections); the org's
/// support settings (ServiceSettings:Org) fill the fields every template shares.
/// </summary>
public partial class TemplateService(ServiceSettings settings) : ITemplateService
{
    /// <summary>
    /// The footer's fields are set only by WithOrg, so only the builders that call it append the
    /// footer. Anywhere else, these placeholders would render empty.
    /// </summary>
    private const string Footer =
        "<p><small>{{Product_Name}} · {{Support_email}} {{Support_phone}} {{Help_url}}</small></p>";

    /// <summary>
    /// Group 1 captures an optional third opening brace and group 2 captures the property name,
    /// with spaces allowed around it. For example, "{{{Events}}}" sets group 1, while "{{ Name }}"
    /// leaves group 1 unset. The third closing brace is optional.
    /// </summary>
    [GeneratedRegex(@"\{\{(\{)?\s*(\w+)\s*\}?\}\}")]
    private static partial Regex Placeholder();

    public string ApplyTemplate(string template, object data) =>
        Placeholder().Replace(template, match =>
        {
            // GetProperty finds public instance properties by their exact, case-sensitive name. An
            // unknown name gives null, so the placeholder becomes an empty string and no exception
            // is raised.
            var value = data.GetType().GetProperty(match.Groups[2].Value)?.GetValue(data);
            // Numbers and dates are formatted in the server's current culture, so a DateTime
            // Timestamp reads differently under different culture settings.
            var text = Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
            // A triple-brace placeholder inserts text as it is. Otherwise the text is encoded, so
            // "<b>" becomes "&lt;b&gt;".
            return match.Groups[1].Success ? text : WebUtility.HtmlEncode(text);
        });

    /// <summary>
    /// This changes the caller's model in place and returns the same object, so the org fields stay
    /// set on it afterwards.
    /// </summary>
    private T WithOrg<T>(string orgCode, T model) where T : AllTemplates
    {
        var org = settings.Org[orgCode];
        model.Help_url = org.Help_url;
        model.Product_Name = org.Product_Name;
        model.Support_email = org.Support_email;
        model.Support_phone = org.Support_phone;
        model.Live_chat_url = org.Live_chat_url;
        return model;
    }

    public string InviteHtml(string orgCode, InvitationTemplate invitation) =>
        ApplyTemplate("<p>Hello,</p><p>{{SenderName}} ({{SenderEmail}}) invites {{Email}} to {{OrgName}} on {{Product_Name}}.</p>" +
                      "<p><a href=\"{{Link}}\">Accept the invitation</a></p>" + Footer, WithOrg(orgCode, invitation));

    /// <summary>
    /// The cast turns the entity into its row model. There is no WithOrg call because a table row
    /// carries no footer.
    /// </summary>
    public string AlertEventHtml(string orgCode, EventLog eventLog) =>
        ApplyTemplate("<tr><td>{{Timestamp}}</td><td>{{Resource}}</td><td>{{Action}}</td><td>{{UserNane}}</td><td>{{Description}}</td></tr>",
            (AlertEventTemplate)eventLog);

    public string AlertSectionHtml(string orgCode, AlertSection alertSection) =>
        ApplyTemplate("<h3 style=\"color:{{SectionColor}}\">{{SectionName}} ({{SectionCount}})</h3><table>{{{Events}}}</table>",
            (AlertSectionTemplate)alertSection);

    public string AlertHtml(string orgCode, DailyAlertSummary alertSummary) =>
        ApplyTemplate("<h2>{{OrgName}}: alerts of {{Date}}</h2>{{{AlertSections}}}" + Footer,
            WithOrg(orgCode, (AlertTemplate)alertSummary));

    public string ExpiredNominationHtml(string orgCode, ExpiredNominationTemplate nomination) =>
        ApplyTemplate("<p>Nomination {{NominationNumber}} ({{ProductPeriodCode}}) of {{OrgName}}, submitted by {{SubmittedByName}} " +
                      "on {{SubmittedDateTime}}, expired without a response by {{ResponseDateTime}}.</p>" +
                      "<p>Price {{NominationPrice}}, volume {{NominationVolume}}.</p>" + Footer, WithOrg(orgCode, nomination));

    /// <summary>
    /// Html goes in unencoded, so the caller encodes any user text in it first, as
    /// SendVerificationCodes does.
    /// </summary>
    public string HtmlEmail(string orgCode, string Html) =>
        ApplyTemplate("{{{Html}}}" + Footer, WithOrg(orgCode, new HtmlTemplate { Html = Html }));

    public string PpTranchFullVolumeHtml(string orgCode, PpTranchFullVolumeTemplate data) =>
        ApplyTemplate("<p>{{PpTranchName}} ({{State}}) is fully purchased: final billing rate {{FinalBillingRate}}, " +
                      "average price {{PriceAvg}}.</p>" + Footer, WithOrg(orgCode, data));

    /// <summary>
    /// The template id and its data as JSON, for a provider that renders the template itself.
    /// </summary>
    public (string tid, string data) GetAlertNotificationTemplate(string orgCode, AlertNotificationDto templateData) =>
        (nameof(AlertNotificationTemplate), JsonSerializer.Serialize(WithOrg(orgCode, (AlertNotificationTemplate)templateData)));
}
