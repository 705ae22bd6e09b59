/*
 * Builds the signed-in login's profile data and lets the login update its own details. MyDataAsync
 * loads the login named by the shared InternalContext with its users, orgs, memberships and
 * groups. Portal admins are given an owner user in every org they lack, the last-used org gets a
 * default, the login is converted to LoginDataDto, and active logins also get any pending
 * invitation. UpdateMeAsync validates and saves the changes, sends verification codes, then
 * returns MyDataAsync's fresh result.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service
{
    public class Me : IMe
    {
        private readonly InternalContext _internalContext;

        internal Me(InternalContext internalContext)
        {
            _internalContext = internalContext;
        }

        public INotification Notifications => throw new NotImplementedException();
        public IUser Users => throw new NotImplementedException();
        public IOrg Orgs => throw new NotImplementedException();
        public IAudit Audits => throw new NotImplementedException();
        /// <summary>
        /// Throws AlsalioArgumentException when no login matches the context's LoginId, so every
        /// later step can rely on a loaded login.
        /// </summary>
        public async Task<LoginDataDto> MyDataAsync()
        {
            // Get the login data, including the user's organizations and memberships
            var login = await _internalContext.CoreRepo.Logins.Items
               .Include(x => x.Users.Where(u => u.Org.IsPortalCore == false)).ThenInclude(us => us.Org)
               .Include(x => x.Users).ThenInclude(us => us.Memberships).ThenInclude(mem => mem.Group)
               .Where(x => x.LoginId == _internalContext.EntityLogin.LoginId)
               .FirstOrDefaultAsync() ?? throw new global::Common.Exceptions.AlsalioArgumentException("Login not found");
            // Admins get a user row in every org. Existing org ids are loaded into memory first,
            // and each org outside that list gets a new owner, admin and active user carrying the
            // login's identifier and name. For example, an admin with users in 2 of 5 orgs gets 3
            // new rows, all saved in one call.
            if (login.IsAlsalioAdmin)
            {
                var existingOrgs = _internalContext.CoreRepo.Users.Items.Where(u => u.LoginId == login.LoginId).Select(u => u.Org).ToList();
                var orgs = _internalContext.CoreRepo.Orgs.Items.Where(org => !existingOrgs.Select(x => x.OrgId).Contains(org.OrgId)).ToList();
                if (orgs.Count > 0)
                {

                    foreach (var user in orgs.Select(org => new User
                    {
                        IsOwner = true,
                        IsAdmin = true,
                        IsActive = true,
                        Org = org,
                        Login = login,
                        OrgUserId = login.UserIdentifier,
                        OrgUserName = login.UserName!
                    }))
                    {
                        login.Users.Add(user);
                        _internalContext.CoreRepo.Users.Add(user);
                    }
                    await _internalContext.CoreRepo.SaveChangesAsync();
                }
            }
            else
            {
                // For other logins, inactive users are dropped from the in-memory list, so the
                // returned data and the LastOrg default below see only active users.
                login.Users = login.Users.Where(u => u.IsActive).ToList();
            }
            // When no last-used org is stored, the first user's org code becomes the default and
            // is saved. With no users, LastOrg stays blank.
            if (string.IsNullOrWhiteSpace(login.LastOrg) && login.Users.Count > 0)
            {
                login.LastOrg = login.Users.FirstOrDefault()!.Org.OrgCode;
                await _internalContext.CoreRepo.SaveChangesAsync();

            }

            LoginDataDto result = (LoginDataDto)(login ?? new Login());
            // Logins that are not in Active status are returned without any invitation lookup.
            if (login.Status != LoginStatus.Active)
                return result;
            // Check if there is an invitation for the user

            var invitation = await _internalContext.CoreRepo.Invitations.Items
                .Include(x => x.Org)
                .Where(x => x.Email == login.Email && !x.IsAccepted && !x.IsRejected && x.ExpiresUtc >= DateTime.UtcNow)
                .FirstOrDefaultAsync();
            // Only the first pending invitation for the login's email is used: one that is not
            // accepted, not rejected, and whose ExpiresUtc is at or after the current UTC time.
            if (invitation != null)
            {

                result.Invitation = new LoginDataDto.LoginInvitation
                {
                    Link = invitation.Link,
                    Token = invitation.Token,
                    OrgId = invitation.OrgId,
                    OrgCode = invitation.Org.OrgCode
                };
            }
            return result;
        }

        public async Task<LoginDataDto> UpdateMeAsync(LoginUpdateDto item)
        {
            var validator = new LoginUpdateDtoValidator();
            // Invalid input stops here with a validation exception, before any database work.
            await validator.ValidateAndThrowAsync(item);

            var login = await _internalContext.CoreRepo.Logins.Items
                .Where(x => x.LoginId == _internalContext.EntityLogin.LoginId)
                .FirstAsync();
            // Saving comes before sending, so verification codes for a changed email or mobile go
            // out only after the change is stored.
            var (emailChanged, mobileChanged) = LoginInstanceService.ProcessLoginUpdate(item, login, _internalContext.Storage);
            _internalContext.CoreRepo.Logins.Update(login);
            await _internalContext.CoreRepo.SaveChangesAsync();
            await login.SendVerificationCodes(_internalContext, emailChanged, mobileChanged);
            // Returns the reloaded profile, so the caller sees the saved values.
            return await MyDataAsync();
        }
    }
}
