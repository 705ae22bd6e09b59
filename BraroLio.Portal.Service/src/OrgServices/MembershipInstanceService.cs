/*
 * Gives access to one membership of the current org. The constructors build a query narrowed to a
 * single membership id, and every member reads that query with First or FirstAsync, so an id with
 * no matching row throws. Data, update and delete run the context's permission check first, and
 * update and delete save through the shared repository. Group and User pass the stored ids to new
 * instance services on the same context.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices;

internal class MembershipInstanceService : IMembershipInstance
{
    private const string Entity = "Membership";
    private readonly InternalContext _internalContext;
    private readonly IQueryable<Membership> _memberships;

    /// <summary>
    /// The key must parse as an int; int.Parse throws for text such as "abc".
    /// </summary>
    internal MembershipInstanceService(string stringkey, InternalContext internalContext)
        : this(int.Parse(stringkey), internalContext)
    {
    }

    internal MembershipInstanceService(int membershipId, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _memberships = GetMemberships(internalContext, x => x.MembershipId == membershipId);
    }

    /// <summary>
    /// Narrows the supplied query to one id but adds no org filter, unlike the constructor that
    /// goes through GetMemberships.
    /// </summary>
    internal MembershipInstanceService(int membershipId, InternalContext internalContext, IQueryable<Membership> memberships)
    {
        _internalContext = internalContext;
        _memberships = memberships.Where(mem => mem.MembershipId == membershipId);
    }
    
    private static IQueryable<Membership> GetMemberships(InternalContext internalContext,
        System.Linq.Expressions.Expression<Func<Membership, bool>> expression)
    {
        // Limits rows to the context's org before the caller's predicate runs, and loads Group and
        // User along with each row.
        var memberships = internalContext.CoreRepo.Memberships.Items
            .Where(x => x.OrgId == internalContext.EntityOrg.OrgId)
            .Where(expression).Include(x => x.Group).Include(x => x.User);
        return memberships;
    }
    /// <summary>
    /// Each access runs the query again to read the id.
    /// </summary>
    public IGroupInstance Group => new GroupInstanceService(_memberships.First().GroupId, _internalContext);

    public IUserInstance User => new UserInstanceService(_memberships.First().UserId, _internalContext);

    public async Task<MembershipDataDto> DataAsync()
    {
        _internalContext.ValidatePermissions();
        return (MembershipDataDto)await _memberships.FirstAsync();
    }

    public async Task DeleteAsync()
    {
        _internalContext.ValidatePermissions();
        // The query is not marked AsNoTracking, so the loaded entity is tracked and can be passed
        // straight to Delete.
        var item = await _memberships.FirstAsync();
        _internalContext.CoreRepo.Memberships.Delete(item);
        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    public async Task<MembershipDataDto> UpdateAsync(MembershipUpdateDto item)
    {
        // Validate the dto
        await new MembershipUpdateDtoValidator().ValidateAndThrowAsync(item);

        _internalContext.ValidatePermissions();
        var membership = await _memberships.FirstAsync();
        // The group and user sets passed in are limited to the membership's own org.
        item.ApplyTo(membership,
            _internalContext.CoreRepo.Groups.Items.Where(x => x.OrgId == membership.OrgId),
            _internalContext.CoreRepo.Users.Items.Where(x => x.OrgId == membership.OrgId));
        _internalContext.CoreRepo.Memberships.Update(membership);
        await _internalContext.CoreRepo.SaveChangesAsync();
        // Reloads through DataAsync, which runs the permission check and the query again.
        return await this.DataAsync();
    }
}
