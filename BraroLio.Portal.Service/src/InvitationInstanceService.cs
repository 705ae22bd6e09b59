/*
 * Loads, deletes, resends or cancels one invitation, picked by token or by numeric id and always
 * limited to the current organisation of the context. Both constructors build the same deferred
 * query through GetInvitations, so nothing reaches the database until a method awaits it. Each
 * public method calls ValidatePermissions first, then takes the first match or throws not found.
 * DataAsync adds customer and account records found from the invitation's stored lists. The
 * changing methods edit the loaded entity and commit through CoreRepo.SaveChangesAsync, while
 * UpdateAsync always throws.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.ExtensionMethods;
using BraroLio.Portal.Service.Resolvers;

namespace BraroLio.Portal.Service
{
    internal class InvitationInstanceService : IInvitationInstance
    {
        /// <summary>
        /// Shared context that supplies the repository, the current organisation, settings and the
        /// permission check used by every method.
        /// </summary>
        private readonly InternalContext _internalContext;

        /// <summary>
        /// Deferred query that each method runs again when it awaits it, so no entity is cached
        /// between calls.
        /// </summary>
        private readonly IQueryable<Invitation> _invitations;

        /// <summary>
        /// Call from extension
        /// </summary>
        /// <param name="invitationName"></param>
        /// <param name="internalContext"></param>
        internal InvitationInstanceService(string invitationName, InternalContext internalContext)
        {
            _internalContext = internalContext;
            // fetch the entity by name
            _invitations = GetInvitations(internalContext, x => x.Token == invitationName);
        }

        /// <summary>
        /// Call from Extension
        /// </summary>
        /// <param name="invitationId"></param>
        /// <param name="internalContext"></param>
        internal InvitationInstanceService(int invitationId, InternalContext internalContext)
        {
            _internalContext = internalContext;
            // Id lookup keeps the same organisation limit as the token lookup.
            _invitations = GetInvitations(internalContext, x => x.InvitationId == invitationId);
        }

        /// <summary>
        /// Get Invitation data
        /// </summary>
        /// <returns></returns>
        public async Task<InvitationDataDto> DataAsync()
        {
            _internalContext.ValidatePermissions();

            // Adds Login under User on top of the includes from GetInvitations; if nothing
            // matches, not found is thrown before any lookup.
            var entity = await _invitations
                .Include(x => x.Org)
                .Include(x => x.User)
                .ThenInclude(x => x.Login).FirstOrDefaultAsync() ?? throw new AlsalioNotFoundException("Invitation not found");
            // The stored Customers and Accounts values go through AsUniqueListNoSpace into the
            // code lists used by the Contains filters below.
            var customers = entity.Customers.AsUniqueListNoSpace();
            var accounts = entity.Accounts.AsUniqueListNoSpace();
            // Codes with no matching record are simply missing from the result, so the lists can
            // be shorter than the stored values.
            var customerEntities = await _internalContext.CoreRepo.Customers.Items.Where(n => customers.Contains(n.CustomerCode))
                .Cast<CustomerDataDto>()
                .ToListAsync();
            var accountEntities = await _internalContext.CoreRepo.Accounts.Items.Where(n => accounts.Contains(n.AccountNumber))
                .Cast<AccountDataDto>()
                .ToListAsync();
            // The explicit conversion fills the DTO from the entity, then both lists are replaced
            // with the records looked up above.
            var result = (InvitationDataDto)entity;
            result.Customers = customerEntities;
            result.Accounts = accountEntities;
            return result;
        }

        /// <summary>
        /// Delete invitation
        /// </summary>
        /// <returns></returns>
        public async Task DeleteAsync()
        {
            _internalContext.ValidatePermissions();

            var entity = await _invitations.FirstOrDefaultAsync();
            // failure test
            if (entity == null) throw new AlsalioNotFoundException("Invitation not found");
            // Checks run in order (accepted, rejected, expired), so the first one that matches
            // sets the message. The expiry test is strict: an ExpiresUtc equal to now does not
            // count as expired.
            if (entity.IsAccepted) throw new global::Common.Exceptions.AlsalioBusinessViolationException("The invitation already accepted");
            if (entity.IsRejected) throw new global::Common.Exceptions.AlsalioBusinessViolationException("The invitation has been rejected");
            if (entity.ExpiresUtc < DateTime.UtcNow) throw new global::Common.Exceptions.AlsalioBusinessViolationException("The invitation was expired");

            // Delete only stages the removal, and the next line commits it.
            _internalContext.CoreRepo.Invitations.Delete(entity);
            await _internalContext.CoreRepo.SaveChangesAsync();
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public Task<InvitationDataDto> UpdateAsync(InvitationCreateDto item)
        {
            throw new NotImplementedException("Update not permitted");
        }

        /// <summary>
        /// The organisation filter always comes before the caller's predicate, so an id or token
        /// from another organisation gives nothing and callers report not found.
        /// </summary>
        private static IQueryable<Invitation> GetInvitations(InternalContext internalContext, Expression<Func<Invitation, bool>> expression)
        {
            return internalContext.CoreRepo.Invitations.Items
                .Where(x => x.OrgId == internalContext.EntityOrg.OrgId)
                .Where(expression)
                .Include(x => x.Org)
                .Include(x => x.User)
                .Include(x => x.CreatedUser);
        }

        /// <summary>
        /// Resend invitation with a new token
        /// </summary>
        /// <returns></returns>
        public async Task ResendInvitationAsync()
        {
            _internalContext.ValidatePermissions();

            // A fresh token of the configured length replaces the old one, and the expiry restarts
            // from now (ExpiresDays 7 gives one week). The link is rebuilt from base URL, org code
            // and token, and IsRejected is cleared, so a cancelled invitation becomes active
            // again.
            var entity = await _invitations.FirstOrDefaultAsync() ?? throw new AlsalioNotFoundException("Invitation not found");
            var hostResolver = _internalContext.GetService<IHostResolver>();
            var token = General.GenerateRandomString(_internalContext.Settings.Invitation.TokenLength);
            entity.ExpiresUtc = DateTime.UtcNow.AddDays(_internalContext.Settings.Invitation.ExpiresDays);
            entity.Token = token;
            entity.Link = General.MakeInvitationLink(hostResolver.GetBaseUrl(), _internalContext.EntityOrg.OrgCode, token);
            entity.IsRejected = false;
            // The email goes out before SaveChangesAsync. If sending throws, nothing is saved; if
            // saving fails, the email has already carried the new token.
            await InvitationExtensions.SendInvitationEmail(entity, _internalContext, _internalContext.EntityLogin, _internalContext.EntityOrg, _internalContext.EntityOrg.OrgCode, entity.Email);
            await _internalContext.CoreRepo.SaveChangesAsync();
        }

        /// <summary>
        /// Cancel invitation
        /// </summary>
        /// <returns></returns>
        public async Task CancelInvitationAsync()
        {
            _internalContext.ValidatePermissions();

            var entity = await _invitations.FirstOrDefaultAsync() ?? throw new AlsalioNotFoundException("Invitation not found");
            // Cancelling only marks the invitation rejected. DeleteAsync then refuses it, while
            // ResendInvitationAsync would undo the mark.
            entity.IsRejected = true;
            await _internalContext.CoreRepo.SaveChangesAsync();
        }
    }
}
