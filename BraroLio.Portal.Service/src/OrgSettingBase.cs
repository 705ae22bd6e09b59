/*
 * Hands out settings per organisation, built lazily from the Default template. The indexer trims
 * and lower-cases the code. The first time a code is asked for, it creates an OrgSettings and
 * caches it, so every later lookup for that code returns the same mutable instance. Only the
 * addresses, subject, SMS settings and portal URL come from Default; other fields keep
 * OrgSettings' own initial values.
 */
using SendGrid.Helpers.Mail;

namespace BraroLio.Portal.Service;

public class OrgSettingBase
{
    /// <summary>
    /// Entries copy from it when they are created, so later changes to its email addresses or
    /// strings do not reach entries already made.
    /// </summary>
    public OrgSettings Default { get; init; } = new ();

    /// <summary>
    /// Holds only codes already requested through the indexer, in their normalised form.
    /// </summary>
    public IEnumerable<string> OrgKeys => _lookup.Keys;
    
    private readonly Dictionary<string, OrgSettings> _lookup = new ();

    public OrgSettings this[string orgcode]
    {
        get
        {
            ArgumentNullException.ThrowIfNull(orgcode, nameof(orgcode));
            // Normalised key: " ACME " and "acme" share one entry.
            orgcode = orgcode.ToLower().Trim();
            // Read and added under one lock, so a read never runs while another thread adds an
            // entry, and two threads missing at once add only one entry.
            lock (_lookup)
            {
                if (!_lookup.ContainsKey(orgcode))
                {
                    // Email addresses are copied (new EmailAddress) so per-org edits do not change
                    // Default; SMSSettings is shared with Default, not copied.
                    _lookup.Add(orgcode,
                        new OrgSettings
                        {
                            BccAddress = new EmailAddress(Default.BccAddress.Email, Default.BccAddress.Name),
                            FromEmail = new EmailAddress(Default.FromEmail.Email, Default.FromEmail.Name),
                            InvitationEmailSubject = Default.InvitationEmailSubject,
                            ReplyAddress = new EmailAddress(Default.ReplyAddress.Email, Default.ReplyAddress.Name),
                            SMSSettings = Default.SMSSettings,
                            PortalBaseUrl = Default.PortalBaseUrl.Replace("{OrgName}", orgcode)
                        });
                }
                return _lookup[orgcode];
            }
        }

    }
}

public class OrgSettings
{
    /// <summary>
    /// Empty, non-null defaults let the indexer read Email and Name from Default even if they were
    /// never configured.
    /// </summary>
    public EmailAddress FromEmail { get; set; } = new(string.Empty, string.Empty);
    public EmailAddress ReplyAddress { get; set; } = new(string.Empty, string.Empty);
    public EmailAddress BccAddress { get; set; } = new(string.Empty, string.Empty);
    public string InvitationEmailSubject { get; set; } = "Invitation to Meter Data Portal";
    public string PpTranchFullVolume { get; set; } = "PpTranchFullVolume";
    public string Help_url { get; set; } = string.Empty;
    public string Product_Name { get; set; } = "Smart Data Portal";
    public string Support_email { get; set; } = string.Empty;
    public string Support_phone { get; set; } = string.Empty;
    public string Live_chat_url { get; set; } = string.Empty;
    public string ExternalOrgProvider { get; set; } = string.Empty;
    public string ExternalOrgProviderConnection { get; set; } = string.Empty;
    public string EmailApiKey { get; set; } = string.Empty;
    public string PortalBaseUrl { get; set; } = string.Empty;
    public SMSSettings SMSSettings { get; set; } = new();
}
