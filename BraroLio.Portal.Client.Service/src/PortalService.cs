/*
 * Acts as the root entry point of the portal client. It holds one HTTP client and hands it to new
 * Core, Org and Me services on every property access. The invitation calls and SMS sending build
 * their paths directly from the organisation code and token, and the validation calls go through
 * the client's anonymous GET.
 */
using Common.Interfaces;
using Microsoft.AspNetCore.Http.Extensions;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    /// <summary>
    /// IService (Portal Service)
    /// </summary>
    public class PortalService : IService
    {
        private readonly IHttpClientService _httpClient;

        /// <summary>
        /// Each get creates a new service object, so no state is kept between accesses.
        /// </summary>
        public ICore Core => new PortalCore(_httpClient);
        public IOrg Org => new PortalOrg(_httpClient);
        public IMe Me => new PortalMe(_httpClient);
        public PortalService(IHttpClientService httpClient)
        {
            _httpClient = httpClient;
        }
        public Task<UserDataDto> AcceptInvite(string org, string token)
        {
            // Example: org "A1" and token "t9" give "/api/org/A1/Invitation/accept/t9".
            return _httpClient.PostAsync<UserDataDto>("/api/org/" + org + "/Invitation/accept/" + token);
        }

        public Task RejectInvite(string org, string token)
        {
            return _httpClient.GetAsync<UserDataDto>("/api/org/" + org + "/Invitation/reject/" + token);
        }

        public async Task<InvitationDataDto> IsValidInvite(string org, string token)
        {
            return await _httpClient.GetAsAnonymousAsync<InvitationDataDto>("/api/org/" + org + "/Invitation/validate/" + token);
        }

        public async Task<ValidationInvitationCodeDto> IsValidInviteCode(string org, string token)
        {
            return await _httpClient.GetAsAnonymousAsync<ValidationInvitationCodeDto>("/api/org/" + org + "/Invitation/validatetoken/" + token);
        }

        public class SmsRequest
        {
            public string toMobileNumber { get; set; } = string.Empty;
            public string content { get; set; } = string.Empty;
        }
        public async Task<bool> SendSMS(string toMobileNumber, string content = "", string org = "")
        {
            SmsRequest reqDto = new SmsRequest
            {
                toMobileNumber = toMobileNumber,
                content = content ?? "",
            };
            // With the default empty org the path becomes "/api/org//ContractNomination/sendsms".
            return await _httpClient.PostAsync<SmsRequest, bool>("/api/org/" + org + "/ContractNomination/sendsms", reqDto);
        }
    }
}
