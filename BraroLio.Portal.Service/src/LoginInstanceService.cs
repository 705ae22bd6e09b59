/*
 * Acts on a single login picked by either a numeric id or a name. Each public operation checks
 * permissions, reloads the login through GetLogin and saves changes through the shared
 * InternalContext repository. In name mode, the identifier, user name, e-mail and display name are
 * tried in turn, and the first hit is taken. Activation, deactivation, deletion and update change
 * the status, remove the login with its users and their links, or apply edited fields and issue
 * new verification codes when contact details change. The notification, user, org and audit
 * properties are not supported and throw on access.
 */
using FluentValidation;
using global::Common.Exceptions;
using Microsoft.EntityFrameworkCore;
using System.Linq.Dynamic.Core;
using System.Security.Cryptography;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service;

public class LoginInstanceService : ILoginInstance, IEntityInstance<LoginDataDto, LoginUpdateDto>
{
    private readonly InternalContext _internalContext;
    /// <summary>
    /// Exactly one of _intKey and _stringKey is set, depending on which constructor ran; GetLogin
    /// branches on _intKey being null.
    /// </summary>
    private readonly int? _intKey;
    private readonly string? _stringKey;

    internal LoginInstanceService(string name, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _stringKey = name;
    }

    internal LoginInstanceService(int id, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _intKey = id;
    }

    private async Task<Login> GetLogin()
    {
        // Only users whose org exists and is not a portal core org are loaded into Users, so later
        // checks on login.Users ignore core-org users.
        var query = _internalContext.CoreRepo.Logins.Items
            .Include(lg => lg.Users.Where(us => us.Org != null && !us.Org.IsPortalCore))
            .ThenInclude(x => x.Org);

        if (_intKey == null)
        {   
            var name = _stringKey ?? "";
            // Up to four queries run in order, so a string that matches one login's identifier and
            // another login's e-mail resolves to the identifier match; no match in all four throws
            // not-found.
            return await query.FirstOrDefaultAsync(x => x.UserIdentifier == name) ??
                await query.FirstOrDefaultAsync(x => x.UserName == name) ??
                await query.FirstOrDefaultAsync(x => x.Email == name) ??
                await query.FirstOrDefaultAsync(x => x.Name == name) ??
                throw new AlsalioNotFoundException("Login is not exist");
        }
        else
        {
            int id = (int)_intKey;
            return await query.FirstOrDefaultAsync(x => x.LoginId == id) ??
                throw new AlsalioNotFoundException("Login is not exist");
        }
    }

    public INotification Notifications => throw new NotSupportedException();

    public IUser Users => throw new NotSupportedException();

    public IOrg Orgs => throw new NotSupportedException();

    public IAudit Audits => throw new NotSupportedException();

    public async Task<LoginDataDto> ActivateAsync()
    {
        _internalContext.ValidatePermissions();
        var login = await GetLogin();

        // The target is compared with the acting EntityLogin, so a caller cannot activate their
        // own login.
        if (login.LoginId == _internalContext.EntityLogin.LoginId)
        {
            throw new AlsalioAccessDeniedException();
        }
        // Users holds only the filtered non-core users from GetLogin, so a login whose only user
        // sits in a portal core org gets AccountActivated rather than UserActivated.
        if (login.Users.Count != 0)
        {
            login.Status = LoginStatus.UserActivated;

            _internalContext.CoreRepo.Logins.Update(login);
            await _internalContext.CoreRepo.SaveChangesAsync();
        }
        else
        {
            login.Status = LoginStatus.AccountActivated;

            _internalContext.CoreRepo.Logins.Update(login);
            await _internalContext.CoreRepo.SaveChangesAsync();
        }

        return (LoginDataDto)login;
    }

    public async Task<LoginDataDto> DataAsync()
    {
        var login = await GetLogin();
        _internalContext.ValidatePermissions();
        return await Task.FromResult((LoginDataDto)login);
    }

    public async Task<LoginDataDto> DeActivateAsync()
    {
        _internalContext.ValidatePermissions();
        var login = await GetLogin();
        login.Status = LoginStatus.Deactivated;

        _internalContext.CoreRepo.Logins.Update(login);
        await _internalContext.CoreRepo.SaveChangesAsync();

        return (LoginDataDto)login;
    }

    public async Task DeleteAsync()
    {
        _internalContext.ValidatePermissions();
        var login = await GetLogin();

        // This query takes every user of the login, without the core-org filter used in GetLogin.
        // Each query is materialised with ToArray before any delete is queued.
        foreach (var user in _internalContext.CoreRepo.Users.Items.Where(x => x.LoginId == login.LoginId).ToArray())
        {
            // Memberships and invitations addressed to the user are deleted, but invitations the
            // user created are kept with the creator link cleared, so those rows outlive the user.
            foreach (var m in _internalContext.CoreRepo.Memberships.Items.Where(x => x.UserId == user.UserId).ToArray())
            {
                _internalContext.CoreRepo.Memberships.Delete(m);
            }
            foreach (var i in _internalContext.CoreRepo.Invitations.Items.Where(x => x.UserId == user.UserId).ToArray())
            {
                _internalContext.CoreRepo.Invitations.Delete(i);
            }
            foreach (var i in _internalContext.CoreRepo.Invitations.Items.Where(x => x.CreatedUserId == user.UserId).ToArray())
            {
                i.CreatedUserId = null;
                i.CreatedUser = null;
                _internalContext.CoreRepo.Invitations.Update(i);
            }
            _internalContext.CoreRepo.Users.Delete(user);
        }

        _internalContext.CoreRepo.Logins.Delete(login);

        // A single SaveChangesAsync commits every queued delete and update together, with the
        // login queued last.
        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    public async Task<LoginDataDto> UpdateAsync(LoginUpdateDto item)
    {
        //validate
        await new LoginUpdateDtoValidator().ValidateAndThrowAsync(item);
        _internalContext.ValidatePermissions();

        var login = await GetLogin();
        var (emailChanged, mobileChanged) = ProcessLoginUpdate(item, login, _internalContext.Storage);

        _internalContext.CoreRepo.Logins.Update(login);
        await _internalContext.CoreRepo.SaveChangesAsync();
        // Codes are sent only after the save, so what is delivered matches what is stored; the two
        // flags tell it which contact changed.
        await login.SendVerificationCodes(_internalContext, emailChanged, mobileChanged);

        // The result is reloaded through DataAsync, which queries the login again and checks
        // permissions a second time.
        return await DataAsync();
    }

    /// <summary>
    /// Applies the update; true for the e-mail and the mobile whose verification code was made anew.
    /// </summary>
    internal static (bool EmailChanged, bool MobileChanged) ProcessLoginUpdate(LoginUpdateDto item, Login login, IStorageProvider storageProvider)
    {
        //update the email verification status and generate a new email verification code if the email is changed
        var currentEmail = login.Email;
        var currentMobile = login.Mobile;

        if (item.GivenName != null || item.FamilyName != null)
        {
            // Name is rebuilt only when the update carries no Name of its own. GivenName "A" with
            // FamilyName "B" gives "A B", and a lone GivenName "A" gives "A " trimmed to "A".
            if (string.IsNullOrEmpty(item.Name))
                login.Name = (item.GivenName + " " + item.FamilyName).Trim();
        }

        item.ApplyTo(login);

        if (currentEmail != login.Email)
        {
            login.EmailVerified = false;
            // Base64 of 32 random bytes yields a 44-character code.
            login.EmailVerificationCode = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            login.EmailVerificationSent = DateTime.UtcNow;
        }

        // update the mobile phone verified status if the mobile changed
        if (currentMobile != login.Mobile)
        {
            login.MobileVerified = false;
            // GetInt32(999999) returns 0 to 999998, padded to six digits, so 42 becomes "000042".
            login.MobileVerificationCode = RandomNumberGenerator.GetInt32(999999).ToString("000000");
            login.MobileVerificationSent = DateTime.UtcNow;
        }
        // The comparisons are re-evaluated after the codes are set and give the same answers as
        // the checks above.
        return (currentEmail != login.Email, currentMobile != login.Mobile);
    }
}
