/*
 * Acts as the entry facade: the constructor packs every dependency into one InternalContext. When
 * an identity is given, it also resolves that identity's login into the context. Core, Me and Org
 * build a fresh wrapper over that same context on each read. The invitation methods first resolve
 * the org for the caller and store it in the context's EntityOrg, then either delegate to
 * InvitationService or query invitations and users directly. Because EntityOrg is shared state, a
 * later call on the same instance replaces the org set by an earlier one.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using BraroLio.Portal.IdentityService;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.FileCreationServices;
using BraroLio.Portal.Service.OrgDbSettings;
using BraroLio.Portal.Service.OrgServices;
using BraroLio.Portal.Service.OrgServices.Files;

namespace BraroLio.Portal.Service;



public class Service : IService
{
    /// <summary>
    /// Shared by every service handed out, so state set here, such as EntityOrg, is seen by all of
    /// them.
    /// </summary>
    private readonly InternalContext _internalContext;
    /// <summary>
    /// Null when no identity was supplied.
    /// </summary>
    private readonly Login? _login;
    // An anonymous caller (the e-mailed verification link) has no user to bind in the core org.
    public ICore Core => new Core(_internalContext, _login is not null);

    /// <summary>
    /// Returns a new Me object on every property read, all over the same context.
    /// </summary>
    public IMe Me => new Me(_internalContext);

    public IOrg Org => new OrgServices.OrgService(_internalContext);


    /// <summary>
    /// The identity may be null for anonymous use; every other dependency is stored in the context
    /// as given.
    /// </summary>
    public Service(
        IServiceProvider serviceProvider,
        IOrgServiceFactory org,
        ILogger log,
        IIdentity? identity, 
        ICoreRepo coreRepo, 
        ISecurityService securityService, 
        IAsyncService asyncService,
        IStorageProvider storageProvider, 
        IEmailServiceFactory mailService, 
        ISMSServiceFactory smsServiceFactory, 
        ITemplateService templateService, 
        ServiceSettings serviceSettings, 
        IFileRequestHandlerFactory fileDownloadRequestFactory,
        IDateTimeProvider dateTimeProvider,
        List<(string action, Permission permission)> permissionsRequested,
        MasterService masterService,
        IOrgSettingFinder orgSettingFinder
        
        )

    {


        _internalContext = new InternalContext(
            serviceProvider,
            org,
            log,
            coreRepo,
            securityService,
            asyncService,
            permissionsRequested,
            storageProvider,
            mailService,
            smsServiceFactory,
            templateService,
            serviceSettings,
            fileDownloadRequestFactory,
            dateTimeProvider,
            masterService,
            orgSettingFinder
            );

        // Without an identity EntityLogin stays unset (reading it throws), so the anonymous
        // invitation checks hand the security service the login as it is: null.
        if (identity is not null)
        {
            _internalContext.EntityLogin = _login = securityService.GetLogin(identity);
        }

    }

    public async Task<UserDataDto> AcceptInvite(string org, string token)
    {
        // Reads EntityLogin, so accepting needs a caller constructed with an identity.
        _internalContext.EntityOrg = _internalContext.Security.GetOrg(_internalContext.EntityLogin, org);
        var invitationService = new InvitationService(_internalContext);
        return await invitationService.AcceptAsync(token);
    }

    public async Task RejectInvite(string org, string token)
    {
        _internalContext.EntityOrg = _internalContext.Security.GetOrg(_internalContext.EntityLogin, org);
        var invitationService = new InvitationService(_internalContext);
        await invitationService.RejectAsync(token);
    }

    public async Task<InvitationDataDto> IsValidInvite(string org, string token)
    {
        _internalContext.EntityOrg = _internalContext.Security.GetOrg(_login!, org);
        // The token is matched only within the resolved org, so the same token under another org
        // is not found.
        var entity = await _internalContext.CoreRepo.Invitations.Items
            .Where(x => x.OrgId == _internalContext.EntityOrg.OrgId && x.Token == token)
            .Include(x => x.Org)
            .FirstOrDefaultAsync();

        if (entity == null)
            return new InvitationDataDto().Failed("Invalid token. Please contact the administrator.");
        
        // Counts only active users of the same org with the invited email; an inactive user does
        // not block the invitation.
        var emailAlreadyRegistered =
            await _internalContext.CoreRepo.Users.Items.AnyAsync(n =>
                n.Login.Email == entity.Email && n.Org.OrgId == entity.OrgId && n.IsActive);

        var retValue = (InvitationDataDto)entity;

        // Checks run in this order and the first failure decides the message, e.g. a token both
        // accepted and expired reports "Token already accepted".
        if (entity.IsAccepted)
            return retValue.Failed("Token already accepted");
        if (entity.IsRejected)
            return retValue.Failed("Token has been rejected. Please contact the administrator.");
        if (emailAlreadyRegistered)
            return retValue.Failed("User already registered");
        if (entity.ExpiresUtc < DateTime.UtcNow)
            return retValue.Failed("Token Expired. Please contact the administrator.");

        return retValue.Success();
    }

    /// <summary>
    /// Runs the same checks as IsValidInvite, but null, accepted and rejected tokens share one
    /// generic message and no invitation data is returned.
    /// </summary>
    public async Task<ValidationInvitationCodeDto> IsValidInviteCode(string org, string token)
    {
        _internalContext.EntityOrg = _internalContext.Security.GetOrg(_login!, org);
        var entity = await _internalContext.CoreRepo.Invitations.Items
            .Where(x => x.OrgId == _internalContext.EntityOrg.OrgId && x.Token == token)
            .Include(x => x.Org)
            .FirstOrDefaultAsync();

        if (entity == null || entity.IsAccepted || entity.IsRejected )
            return ValidationInvitationCodeDto.Failed("Invalid token. Please contact the administrator.");

        var emailAlreadyRegistered =
            await _internalContext.CoreRepo.Users.Items.AnyAsync(n => n.Login.Email == entity.Email && n.Org.OrgId == entity.OrgId && n.IsActive);

        if (emailAlreadyRegistered)
            return ValidationInvitationCodeDto.Failed(
                    "The user already registered to this organization. If you cannot login, please contact the administrator.");

        if (entity.ExpiresUtc < DateTime.UtcNow)
            return ValidationInvitationCodeDto.Failed(
                    "The token was expired. Please contact the administrator");
         
        return ValidationInvitationCodeDto.Success();
    }
    public async Task<bool> SendSMS(string toMobileNumber, string content = "", string orgCode = "")
    {
        // Guards an explicit null, which the default value does not cover.
        content = content ?? string.Empty;
        // The org code picks the SMS service; the result is whatever that service reports.
        var smsService = _internalContext.SMSServiceFactory.Create(orgCode);
        
        return await smsService.SendSMS(_internalContext, toMobileNumber, content, orgCode);
    }
}
