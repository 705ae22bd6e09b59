/*
 * Invitation collection of an organisation. Create, update, list and query come from the generic
 * base, and create and update both use InvitationCreateDto and its validator. Single invitations
 * are reached through the token indexer, and rejection is a direct call by token.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    internal class PortalInvitationService : ClientEntityService<
        InvitationDataDto, 
        InvitationCreateDto, 
        InvitationCreateValidator, 
        InvitationCreateDto, 
        InvitationCreateValidator, 
        InvitationQueryDto, 
        InvitationQueryRequestValidator, 
        InvitationItemDto>, IInvitation
    {
        public PortalInvitationService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
        {
        }

        /// <summary>
        /// Returns a token-keyed instance. An empty token throws in its constructor.
        /// </summary>
        public IInvitationInstance this[string token] => new PortalInvitationInstanceService(_httpClient,_orgCode,token);

        public IInvitationInstance this[int id] => throw new NotImplementedException();

        public override string EntityName => "invitation";

        /// <summary>
        /// Takes the token directly, without building an instance. It sends a bodiless POST to
        /// "api/org/{org}/invitation/reject/{token}".
        /// </summary>
        public async Task RejectInvitation(string token)
        {
            await _httpClient.PostAsync($"api/org/{_orgCode}/invitation/reject/{token}");
        }
    }
}
