using SendGrid.Helpers.Mail;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgDbSettings
{
    /// <summary>
    /// Built from the already merged setting list, where each setting name appears once, either the
    /// org's own row or the shared "core" row.
    /// </summary>
    public class EmailSettings
    {
        // Collection of Names of Setting that are required for Email
        public const string ProviderSettingName = "Provider";
        public const string ApiKeySettingName = "ApiKey";
        public const string UsernameSettingName = "Username";
        public const string PasswordSettingName = "Password";
        public const string FromEmailSettingName = "FromEmail";
        public const string FromNameSettingName = "FromName";
        public const string ReplyToSettingName = "ReplyTo";
        public const string ReplyToNameSettingName = "ReplyToName";
        public const string BccSettingName = "Bcc";
        public const string BccNameSettingName = "BccName";

        // List of Properties of Email Settings
        public string Provider { get; set; }
        public string ApiKey { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string From { get; set; }
        public string FromName { get; set; }
        public string? ReplyTo { get; set; }
        public string? ReplyToName { get; set; }
        public string? Bcc { get; set; }
        public string? BccName { get; set; }

        public EmailSettings(string orgCode, List<OrgSettingItemDto> orgSettings)
        {
            // Get a collection of Org Codes
            List<string> orgCodes = orgSettings.Select(x => x.OrgCode).Distinct().ToList();

            // Convert Collection to Dictionary for easier lookup
            var settings = orgSettings.ToDictionary(x => x.SettingName, x => x);

            // Map Email Settings from OrgSetting
            ApiKey = GetValue(orgCodes, orgCode, settings, ApiKeySettingName, defaultOverrideIfEmpty: true);
            Username = GetValue(orgCodes, orgCode, settings, UsernameSettingName, defaultOverrideIfEmpty: true);
            Password = GetValue(orgCodes, orgCode, settings, PasswordSettingName, defaultOverrideIfEmpty: true);
            Provider = GetValue(orgCodes, orgCode, settings, ProviderSettingName, defaultOverrideIfEmpty: true);

            // Map Additional Email Settings from OrgSetting
            From = GetValue(orgCodes, orgCode, settings, FromEmailSettingName);
            FromName = GetValue(orgCodes, orgCode, settings, FromNameSettingName);
            ReplyTo = GetValue(orgCodes, orgCode, settings, ReplyToSettingName);
            ReplyToName = GetValue(orgCodes, orgCode, settings, ReplyToNameSettingName);
            Bcc = GetValue(orgCodes, orgCode, settings, BccSettingName);
            BccName = GetValue(orgCodes, orgCode, settings, BccNameSettingName);
        }

        // Return Email Address for from
        public EmailAddress FromEmail() => new EmailAddress(From, FromName);
        // Return Email Address for reply-to
        public EmailAddress ReplyEmail() => new EmailAddress(ReplyTo, ReplyToName);

        /// <summary>
        /// Returns null when the setting is absent; otherwise, with several orgs in play, only the
        /// requested org's row counts unless the default may fill in.
        /// </summary>
        private static string? GetValue(List<string> orgCodes, string orgCode, Dictionary<string, OrgSettingItemDto> values, string settingName, bool defaultOverrideIfEmpty = false)
        {
            if (!values.TryGetValue(settingName, out OrgSettingItemDto? setting))
            {
                return null;
            }

            // Return the value if single org or default override, otherwise only the value of the requested org
            return orgCodes.Count == 1 || defaultOverrideIfEmpty
                ? setting.SettingValue
                : setting.OrgCode != orgCode
                    ? null
                    : setting.SettingValue;
        }
    }

    // OrgSettingFinder Class
    public class OrgSettingFinder : IOrgSettingFinder
    {
        // Instance Variables
        private ICoreRepo _coreRepo;

        // Constructor of the class 
        public OrgSettingFinder(ICoreRepo coreRepo)
        {
            this._coreRepo = coreRepo;
        }

        public async Task<QueryResult<OrgSettingItemDto>> ListAsync(OrgSettingQueryDto queryDto)
        {
            // Includes are needed because the projection reads Org.OrgCode and Org.IsPortalCore.
            IQueryable<OrgSetting> query = _coreRepo.OrgSettings.Items.AsQueryable()
                            .Include(x => x.Org)
                            .Include(x => x.SettingSubGroup);

            // Ensure Queryable OrgIds is not empty before filtering by OrgId
            if (QueryableOrgIds(queryDto.OrgCode).Count > 0)
            {
                // Each org's rows come from "core" plus the requested org, which lets core act as
                // the shared default.
                query = query.Where(x => QueryableOrgIds(queryDto.OrgCode).Contains(x.OrgId));
            }

            // If has Setting Group then filter by SettingGroup
            if(queryDto.SettingGroup != null)
            {
                query = query.Where(x => x.SettingGroupId == queryDto.SettingGroup);
            }

            // If has Setting Name then filter by SettingName
            if (queryDto.SettingName != null)
            {
                query = query.Where(x => x.SettingName == queryDto.SettingName);
            }

            // If has Setting SubGroup then filter by SettingSubGroup
            if (queryDto.SettingSubGroup != null)
            {
                query = query.Where(x => x.SettingSubGroupId == queryDto.SettingSubGroup);
            }

            return await GetQueryResultAsync(query);
        }

        public async Task<EmailSettings> EmailSettingsAsync(string orgCode)
        {
            // Email values come from the Notification group, Email sub group only.
            QueryResult<OrgSettingItemDto> result = await ListAsync(new()
            {
                OrgCode = orgCode,
                SettingGroup = SettingGroupType.Notification,
                SettingSubGroup = SettingSubGroupType.Email,
            });

            return new EmailSettings(orgCode, result.Items);
        }

        public async Task<SMSSettings> SMSSettingsAsync(string orgCode)
        {
            // SMS values come from the same group as email, SMS sub group.
            QueryResult<OrgSettingItemDto> result = await ListAsync(new()
            {
                OrgCode = orgCode,
                SettingGroup = SettingGroupType.Notification,
                SettingSubGroup = SettingSubGroupType.SMS,
            });

            return new SMSSettings(orgCode, result.Items);
        }

        // Private Methods
        private static async Task<QueryResult<OrgSettingItemDto>> GetQueryResultAsync(IQueryable<OrgSetting> query)
        {
            // Execute Query and map to OrgSettingItemDto
            // Group By SettingGroup and SettingName then select the first item that is not from core if avaliable
            return new QueryResult<OrgSettingItemDto>
            {
                // Execute Query
                Items = (await query.OrderBy(x => x.OrgSettingId)
                     .Select(x => new OrgSettingItemDto
                     {
                         OrgSettingId = x.OrgSettingId,
                         SettingName = x.SettingName,
                         SettingValue = x.SettingValue,
                         OrgId = x.OrgId,
                         OrgCode = x.Org.OrgCode,
                         IsCoreOrg = x.Org.IsPortalCore,
                         SettingGroup = x.SettingGroupId,
                         SettingSubGroup = x.SettingSubGroupId,
                     })
                     .ToListAsync()
                     )
                     // Group By SettingGroup, SettingSubGroup and SettingName
                     .GroupBy(x => new { x.SettingGroup, x.SettingSubGroup, x.SettingName })
                     // Select the first item that is not from core if avaliable
                     .Select(x => {
                         // Ordered by OrgSettingId before grouping, so within a group the lowest
                         // id wins among non-core rows.
                         var values = x.ToList();

                         // Return single item or item that is not from core
                         return values.Count == 1
                             ? values.First()
                             : values.FirstOrDefault(o => !o.IsCoreOrg) ?? values.First();
                     }
                     )
                     .ToList(),
            };
        }

        /// <summary>
        /// Empty list means "no org filter"; an empty but non-null code still restricts to core
        /// only.
        /// </summary>
        private List<int> QueryableOrgIds(string? orgCode)
        {
            if(orgCode == null)
            {
                return new List<int>();
            }

            List<string> orgCodes = new List<string> { "core" };
            if (orgCode.HasValue())
            {
                orgCodes.Add(orgCode);
            }

            // Runs synchronously against the database each time it is called.
            return _coreRepo.Orgs.Items.Where(x => orgCodes.Contains(x.OrgCode)).Select(x => x.OrgId).ToList();
        }
    }
}
