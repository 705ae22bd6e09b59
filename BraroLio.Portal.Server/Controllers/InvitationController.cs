/*
 * Routes invitation requests to the portal service for one org. Management actions go through a
 * helper that builds the service with a permission on "/org/invitation". The invitee's accept,
 * reject and validate calls build it with no resource pair, and the two validate routes also skip
 * authentication.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Invitations to an org (Portal.Client.Service's PortalInvitationService, PortalInvitationInstanceService, and
/// PortalService's accept, reject and validate): api/org/{org}/Invitation/..., on resource
/// "/org/invitation". The invitee accepts, rejects and validates with no permission in the org yet;
/// the validations are asked before sign-in.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/Invitation")]
public class InvitationController : PortalControllerBase
{
    /// <summary>
    /// Each call builds a new portal service carrying the one resource-permission pair its action
    /// asks for, so every action states its own permission.
    /// </summary>
    private IInvitation Invitations(string org, Permission permission) => Portal.Create(("/org/invitation", permission)).Org[org].Invitation;

    [HttpPost]
    public Task<InvitationDataDto> Create(string org, InvitationCreateDto item) => Invitations(org, Permission.Create).CreateAsync(item);

    [HttpGet]
    public Task<QueryResult<InvitationItemDto>> List(string org, [FromQuery] InvitationQueryDto query) =>
        Invitations(org, Permission.Read).ListAsync(query);

    [HttpGet("{token}")]
    public Task<InvitationDataDto> Get(string org, string token) => Invitations(org, Permission.Read)[token].DataAsync();

    /// <summary>
    /// Delete and Cancel both ask Delete permission but call different members on the same
    /// invitation.
    /// </summary>
    [HttpDelete("{token}")]
    public Task Delete(string org, string token) => Invitations(org, Permission.Delete)[token].DeleteAsync();

    [HttpDelete("{token}/cancel")]
    public Task Cancel(string org, string token) => Invitations(org, Permission.Delete)[token].CancelInvitationAsync();

    /// <summary>
    /// Resending asks Create permission, the same as making the invitation.
    /// </summary>
    [HttpPost("{token}/resend")]
    public Task Resend(string org, string token) => Invitations(org, Permission.Create)[token].ResendInvitationAsync();

    /// <summary>
    /// No resource pair is passed, so an invitee with no grants in the org can accept.
    /// </summary>
    [HttpPost("accept/{token}")]
    public Task<UserDataDto> Accept(string org, string token) => Portal.Create().AcceptInvite(org, token);

    // PortalService.RejectInvite asks with GET, PortalInvitationService.RejectInvitation with POST.
    [HttpGet("reject/{token}")]
    [HttpPost("reject/{token}")]
    public Task Reject(string org, string token) => Portal.Create().RejectInvite(org, token);

    /// <summary>
    /// AllowAnonymous overrides the class-level Authorize, so this answers before sign-in.
    /// </summary>
    [HttpGet("validate/{token}")]
    [AllowAnonymous]
    public Task<InvitationDataDto> Validate(string org, string token) => Portal.Create().IsValidInvite(org, token);

    [HttpGet("validatetoken/{token}")]
    [AllowAnonymous]
    public Task<ValidationInvitationCodeDto> ValidateCode(string org, string token) => Portal.Create().IsValidInviteCode(org, token);
}
