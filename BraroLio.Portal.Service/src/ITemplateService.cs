/*
 * Declares the contract for turning portal data into e-mail and notification content, along with
 * the template models it fills. Event logs, alert sections, daily summaries and nomination DTOs
 * become these models mostly through implicit operators, so a method declared with a domain type
 * can convert its argument by plain assignment. Conversion formats dates, currency and volumes, so
 * the models mostly carry display-ready text rather than raw values. Most models inherit the
 * shared help, product and support fields from AllTemplates. GetNominationNotificationTemplate has
 * a default body that throws, so an implementation must supply its own before it can be called.
 */
using System.Globalization;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Model.Models;
using BraroLio.Portal.Model.Models.ProgressivePurchasing;

namespace BraroLio.Portal.Service
{
    public interface ITemplateService
    {
        /// <summary>
        /// The data parameter is typed as object, so any of the models below can be passed without
        /// a separate overload.
        /// </summary>
        string ApplyTemplate(string template, object data);

        string InviteHtml(string orgCode, InvitationTemplate invitation);

        string AlertEventHtml(string orgCode, EventLog eventLog);

        string AlertSectionHtml(string orgCode, AlertSection alertSection);

        string AlertHtml(string orgCode, DailyAlertSummary alertSummary);       

        string ExpiredNominationHtml(string orgCode, ExpiredNominationTemplate nomination);

        string HtmlEmail(string orgCode, string Html);

        /// <summary>
        /// The default body throws NotSupportedException, so an implementation that does not
        /// override it fails only when this method is called, not when the type is built.
        /// </summary>
        public (string tid, string data) GetNominationNotificationTemplate(string orgCode, NominationNotificationDto templateData)
        {
            throw new NotSupportedException();
        }

        public string PpTranchFullVolumeHtml(string orgCode, PpTranchFullVolumeTemplate data);

        (string tid, string data) GetAlertNotificationTemplate(string orgCode, AlertNotificationDto templateData);

        /// <summary>
        /// Shared fields inherited by most templates; Product_Name is the only one with a non-empty
        /// default, and the others stay empty unless a caller sets them.
        /// </summary>
        public class AllTemplates
        {
            public string Help_url { get; set; } = string.Empty;

            public string Product_Name { get; set; } = "Smart Data Portal";

            public string Support_email { get; set; } = string.Empty;

            public string Support_phone { get; set; } = string.Empty;

            public string Live_chat_url { get; set; } = string.Empty;
        }

        /// <summary>
        /// Row model for a single event; it does not inherit AllTemplates, so it carries no help or
        /// support fields.
        /// </summary>
        public class AlertEventTemplate
        {
            public string Timestamp { get; set; } = string.Empty;
            public string Resource { get; set; } = string.Empty;
            public string Action { get; set; } = string.Empty;
            public string UserNane { get; set; } = string.Empty;
            public string UserIdentifier { get; set; } = string.Empty;
            public string Description { get; set; } = string.Empty;
            public string ReferenceId { get; set; } = string.Empty;

            /// <summary>
            /// Timestamp uses the dd-MMM HH:mm:ss pattern under the current culture, giving day,
            /// abbreviated month and time with no year. Null Resource, EventName, LoginUser and
            /// Description become empty strings, while UserIdentifier is copied as it stands.
            /// </summary>
            public static implicit operator AlertEventTemplate(EventLog e)
            {
                var template = new AlertEventTemplate()
                {
                    Timestamp = e.TimeStamp.ToString("dd-MMM HH:mm:ss"),
                    Resource = e.Resource ?? string.Empty,
                    Action = e.EventName ?? string.Empty,
                    ReferenceId = e.ReferenceId.ToString() ?? string.Empty,
                    UserNane = e.LoginUser ?? string.Empty,
                    UserIdentifier = e.UserIdentifier,
                    Description = e.Description ?? string.Empty
                };

                return template;
            }
        }

        /// <summary>
        /// Like AlertEventTemplate, this row model stands alone without the shared AllTemplates
        /// fields.
        /// </summary>
        public class AlertSectionTemplate
        {
            public string SectionColor { get; set; } = "black";
            public string SectionName { get; set; } = string.Empty;
            public int SectionCount { get; set; } = 0;
            public string Events { get; set; } = string.Empty;

            /// <summary>
            /// Values are copied straight across, so SectionColor replaces the "black" default. The
            /// ! operators only quiet the compiler, so a null Name or SectionEvents is stored as
            /// null instead of the empty default.
            /// </summary>
            public static implicit operator AlertSectionTemplate(AlertSection section)
            {
                var template = new AlertSectionTemplate() 
                { 
                    SectionColor = section.SectionColor,
                    SectionName = section.Name!,
                    SectionCount = section.Count,
                    Events = section.SectionEvents!
                };
                return template;
            }
        }

        public class AlertTemplate : AllTemplates
        {
            public string Date { get; set; } = string.Empty;
            public string OrgCode { get; set; } = string.Empty;
            public string OrgName { get; set; } = string.Empty;
            public string SenderName { get; set; } = string.Empty;
            public string AlertSections { get; set; } = string.Empty;

            /// <summary>
            /// SenderName is filled from OrgName, so the organisation shows as the sender. Date
            /// uses dd-MMM-yyyy, giving day, abbreviated month and four-digit year. The inherited
            /// help and support fields keep their defaults.
            /// </summary>
            public static implicit operator AlertTemplate(DailyAlertSummary alertSummary)
            {
                return new AlertTemplate()
                {
                    Date = alertSummary.Date.ToString("dd-MMM-yyyy"),
                    OrgName = alertSummary.OrgName,
                    OrgCode = alertSummary.OrgCode,
                    SenderName = alertSummary.OrgName,
                    AlertSections = alertSummary.AlertSections
                };
            }
        }

        public class ExpiredNominationTemplate : AllTemplates
        {
            public string OrgName { get; set; } = string.Empty;
            public string SubmittedByName { get; set; } = string.Empty;
            public string NominationNumber { get; set; } = string.Empty;
            public string ProductPeriodCode { get; set; } = string.Empty;
            public string NominationPrice { get; set; } = string.Empty;
            public string NominationVolume { get; set; } = string.Empty;
            public string SubmittedDateTime { get; set; } = string.Empty;
            public string ResponseDateTime { get; set; } = string.Empty;

            /// <summary>
            /// The submitter's given and family names are joined with one space, so a missing
            /// family name leaves a trailing space. Volume and both timestamps follow the current
            /// culture, so the same nomination can read differently under different culture
            /// settings.
            /// </summary>
            public static implicit operator ExpiredNominationTemplate(ExpirableContractNominationItemDto nomination)
            {
                return new ExpiredNominationTemplate()
                {
                    OrgName = nomination.OrgName,
                    SubmittedByName = nomination.SubmittedByGivenName + " " + nomination.SubmittedByFamilyName,
                    NominationNumber = nomination.NominationNumber,
                    ProductPeriodCode = nomination.ProductPeriodCode,
                    NominationPrice = nomination.NominationPrice.ToCurrencyString(),
                    NominationVolume = nomination.NominationVolume.ToString(CultureInfo.CurrentCulture),
                    SubmittedDateTime = nomination.SubmittedDateTime.ToString(CultureInfo.CurrentCulture),
                    ResponseDateTime = nomination.ResponseDateTime.ToString(CultureInfo.CurrentCulture)
                };
            }
        }

        public class InvitationTemplate : AllTemplates
        {
            public string Email { get; set; } = string.Empty;
            public string Link { get; set; } = string.Empty;
            public string Name { get; set; } = string.Empty;
            public string OrgCode { get; set; } = string.Empty;
            public string OrgName { get; set; } = string.Empty;
            public string SenderName { get; set; } = string.Empty;
            public string SenderEmail { get; set; } = string.Empty;


            /// <summary>
            /// One login supplies Name, SenderName and SenderEmail, so Name and SenderName always
            /// hold the same value. The invitation contributes only Email and Link, and the org
            /// only its name and code.
            /// </summary>
            public static InvitationTemplate FromInvitationEntity(Invitation invitation, Org org, Login login)
            {
                return new InvitationTemplate
                {
                    Email = invitation.Email!,
                    Link = invitation.Link!,
                    Name = login.GivenName.Coalesce(login.Name!)!,

                    OrgName = org.OrgName, 
                    OrgCode = org.OrgCode, 

                    SenderEmail = login.Email!,
                    SenderName = login.GivenName.Coalesce(login.Name!)!
                };
            }
        }

        public class PpTranchFullVolumeTemplate : AllTemplates
        {
            public string PpTranchName { get; set; } = string.Empty;
            public string State { get; set; } = string.Empty;
            /// <summary>
            /// FinalBillingRate and PriceAvg stay decimal rather than formatted strings, so they
            /// are not formatted by this model.
            /// </summary>
            public decimal FinalBillingRate { get; set; }
            public decimal PriceAvg { get; set; }
        }

        public class HtmlTemplate : AllTemplates
        {
            /// <summary>
            /// This markup remains when a caller sets no Html of its own.
            /// </summary>
            public string Html { get; set; } = "<h1>html template</h1>";
        }

        public class NominationNotificationTemplate : AllTemplates
        {
            public string SubmittedByName { get; set; } = string.Empty;
            public string NominationNumber { get; set; } = string.Empty;
            public string PpTranch { get; set; } = string.Empty;
            public string OrgName { get; set; } = string.Empty;
            public string RequestedPrice { get; set; } = string.Empty;
            public string RequestedVolume { get; set; } = string.Empty;
            public string RequestDateTime { get; set; } = string.Empty;
            public string ResponseDateTime { get; set; } = string.Empty;
            public string Customer { get; set; } = string.Empty;
            public string BaseUrl { get; set; } = string.Empty;
            /// <summary>
            /// Unlike the other dates in this model, ForcedNominationDate stays a DateOnly value
            /// and is not turned into text during conversion.
            /// </summary>
            public DateOnly ForcedNominationDate { get; set; }
            public string AssignedTo { get; set; } = string.Empty;
            public string AssignedEmail { get; set; } = string.Empty;
            public string AssignedPhoneNumber { get; set; } = string.Empty;  
            public List<NominationOfferItem> NominationOfferItems { get; set; } = [];
            public List <NominationOfferItemDto> PartialAcceptanceItems { get; set; } = [];
            public bool IsECProductType { get; set; }
            public int? VolumePercentage { get; set; }
            public decimal? VoluntaryVolume { get; set; }
            public bool IsVoluntaryPurchaseRequired { get; set; }
            public string PpGroup { get; set; } = string.Empty;
            public string NewNominationNumber { get; set; } = string.Empty;

            /// <summary>
            /// Nullable source values become empty strings rather than null: RequestedVolume,
            /// LockedTimeUtc (which feeds ResponseDateTime), Customer, and each offer's price and
            /// volume. The request time and lock time go through ToAESTFromUtc with the dd/MM/yyyy
            /// HH:mm:ss pattern. Offer items are rebuilt as string-only NominationOfferItem
            /// objects, but PartialAcceptanceItems is assigned by reference, so the template and
            /// the DTO share one list.
            /// </summary>
            public static implicit operator NominationNotificationTemplate(NominationNotificationDto nominationNotificationDto)
            {
                // One culture instance formats the requested volume and every offer volume below.
                CultureInfo culture = CultureInfo.CurrentCulture;
                var x = new NominationNotificationTemplate()
                {
                    SubmittedByName = nominationNotificationDto.CreatedByName,
                    OrgName = nominationNotificationDto.OrgName,
                    NominationNumber = nominationNotificationDto.NominationNumber,
                    PpTranch = nominationNotificationDto.PpTranch,
                    RequestedPrice = nominationNotificationDto.RequestedPrice.ToCurrencyString(),
                    RequestedVolume = nominationNotificationDto.RequestedVolume?.ToString(culture) ?? string.Empty,
                    RequestDateTime = nominationNotificationDto.RequestDateTime.ToAESTFromUtc("dd/MM/yyyy HH:mm:ss"),
                    ResponseDateTime = nominationNotificationDto.LockedTimeUtc?.ToAESTFromUtc("dd/MM/yyyy HH:mm:ss") ?? string.Empty,
                    Customer = nominationNotificationDto.Customer?.CustomerName ?? string.Empty,
                    BaseUrl = nominationNotificationDto.BaseUrl,
                    ForcedNominationDate = nominationNotificationDto.ForcedNominationDate,
                    AssignedTo = nominationNotificationDto.AssignedTo,
                    AssignedEmail = nominationNotificationDto.AssignedEmail,
                    AssignedPhoneNumber = nominationNotificationDto.AssignedPhoneNumber,
                    NominationOfferItems = nominationNotificationDto.NominationOfferItems
                        .Select(it => new NominationOfferItem()
                        {
                            OfferPrice = it.OfferPrice?.ToCurrencyString() ?? string.Empty,
                            OfferVolume = it.OfferVolume?.ToString(culture) ?? string.Empty,
                            Status = it.Status
                        })
                        .ToList(),
                    PartialAcceptanceItems = nominationNotificationDto.PartialAcceptanceItems,
                    IsECProductType = nominationNotificationDto.IsECProductType,
                    VolumePercentage = nominationNotificationDto.VolumePercentage,
                    VoluntaryVolume = nominationNotificationDto.VoluntaryVolume,
                    IsVoluntaryPurchaseRequired = nominationNotificationDto.IsVoluntaryPurchaseRequired,
                    PpGroup = nominationNotificationDto.PpGroup,
                    NewNominationNumber = nominationNotificationDto.NewNominationNumber
                };
                return x;
            }
        }

        public class AlertNotificationTemplate : AllTemplates
        {
            public string AlertValue { get; set; } = string.Empty;
            public string AlertType { get; set; } = string.Empty;
            public string PpTranch { get; set; } = string.Empty;
            public string AlertCondition { get; set; } = string.Empty;

            public static implicit operator AlertNotificationTemplate(AlertNotificationDto alert)
            {
                var culture = CultureInfo.CurrentCulture;

                // A Volume alert value is cast to int, so any fraction is dropped: 87.9 becomes
                // "87". A Price alert is formatted with "C2". Any other alert type gives an empty
                // value.
                var alertValue = alert.AlertTypeId switch
                {
                    AlertTypeEnum.Price => alert.AlertValue.ToCurrency("C2"),
                    AlertTypeEnum.Volume => ((int)alert.AlertValue).ToString(),
                    _ => "",
                };
                // AlertType keeps the enum member name as written, and AlertCondition is its
                // member name in lower case with no spacing added, so a two-word member name
                // becomes one lower-case word.
                var x = new AlertNotificationTemplate()
                {
                    AlertValue = alertValue,
                    AlertType = alert.AlertTypeId.ToString(),
                    PpTranch = alert.PpTranch,
                    AlertCondition = alert.AlertConditionTypeId.ToString().ToLower()
                };
                return x;
            }
        }

        /// <summary>
        /// Display form of one offer; the nomination conversion fills price and volume as
        /// pre-formatted text, empty when the source value was null.
        /// </summary>
        public class NominationOfferItem
        {
            public string OfferVolume { get; set; } = string.Empty;
            public string OfferPrice { get; set; } = string.Empty;
            public string Status { get; set; } = string.Empty;
        }
    }
}
