/*
 * Configuration object with nested groups for invitations, address lookup and per-org settings;
 * each group starts as a fresh instance, so it is non-null unless explicitly set to null.
 */
namespace BraroLio.Portal.Service;

public class ServiceSettings
{
    public class FileRequestSettings
    {
        /// <summary>
        /// A const, so configuration cannot change it, unlike InvitationSettings.TokenLength.
        /// </summary>
        public const int FileDownloadTokenLength = 30;
    }

    public class InvitationSettings
    {
        public int ExpiresDays { get; set; } = 7;
        public int TokenLength { get; set; } = 30;
    }

    public class AddressLookupSettings
    {
        public class AuAddressLookup
        {
            public string? UrlAutoComplete { get; set; }
            public string? UrlDetails { get; set; }
        }

        public AuAddressLookup AuAddress { get; set; } = new();
    }

    public InvitationSettings Invitation { get; set; } = new();
    public AddressLookupSettings AddressLookup { get; set; } = new();

    public OrgSettingBase Org { get; init; } = new OrgSettingBase();
}
