/*
 * Acts on a single invitation of an organisation, identified by its token rather than by a numeric
 * id. Each call builds a route under "api/org/{org}/Invitation/{token}" and passes it to the
 * shared HTTP client. The token is checked once, in the constructor.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    public class PortalInvitationInstanceService:IInvitationInstance
    {
        private readonly string _orgCode;
        private readonly string _token;
        private readonly IHttpClientService _httpClient;
        public PortalInvitationInstanceService(IHttpClientService httpClient, string orgCode, string token)
        {
            _orgCode = orgCode;
            _httpClient = httpClient;
            // A null or empty token throws, so every route built below carries a non-empty token
            // segment.
            if (string.IsNullOrEmpty(token))
            {
                throw new AlsalioInvalidReferenceException("Invalid token : "+token);
            }
            _token = token;
        }

        public async Task<InvitationDataDto> DataAsync()
        {
            var response = await _httpClient.GetAsync<InvitationDataDto>($"api/org/{_orgCode}/Invitation/{_token}");
            return response;
        }

        /// <summary>
        /// The invitation is replaced with a PUT of the create DTO. No client-side validation is
        /// done here, unlike the group and invoice updates.
        /// </summary>
        public async Task<InvitationDataDto> UpdateAsync(InvitationCreateDto item)
        {
            return await _httpClient.PutAsync<InvitationCreateDto, InvitationDataDto>($"api/org/{_orgCode}/Invitation/{_token}", item);
        }

        public async Task DeleteAsync()
        {
            await _httpClient.DeleteAsync($"api/org/{_orgCode}/Invitation/{_token}");
        }

        public async Task ResendInvitationAsync()
        {
            // Resend is a bodiless POST to the "/resend" sub-route.
            await _httpClient.PostAsync($"api/org/{_orgCode}/invitation/{_token}/resend");
        }

        public async Task CancelInvitationAsync()
        {
            // Cancel is a DELETE on the "/cancel" sub-route, which is separate from DeleteAsync.
            // DeleteAsync targets the invitation route itself.
            await _httpClient.DeleteAsync($"api/org/{_orgCode}/invitation/{_token}/cancel");
        }
    }
}
