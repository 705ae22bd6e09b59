/*
 * Wraps one resource, picked by name or id at construction, and offers reading, updating,
 * deleting, per-org activation and access checks on it. Each constructor stores the context, the
 * resource id and a deferred query that loads the resource with its parent, children and grants.
 * The read, update, delete and access methods run that query anew, so each call sees current data.
 * All methods but Access call ValidatePermissions first, and writes end with SaveChangesAsync on
 * CoreRepo.
 */
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices
{
    internal class ResourceInstanceService : IResourceInstance
    {
        private readonly InternalContext _internalContext;
        /// <summary>
        /// Deferred query: nothing is loaded until First, FirstAsync or FirstOrDefaultAsync runs
        /// it.
        /// </summary>
        private readonly IQueryable<Resource> _resources;
        /// <summary>
        /// From the name constructor this is 0 when no resource has that name, because
        /// FirstOrDefault on an int projection returns the default.
        /// </summary>
        private readonly int _resourceId;

        public async Task UpdateOrgResourceAsync(bool isActive)
        {
            _internalContext.ValidatePermissions();
            // Upsert of the current org's link row: finds the row for this org and resource, or
            // adds a new one when none exists.
            var orgResource = await _internalContext.CoreRepo.OrgResources.Items.Where(n =>
                n.OrgId == _internalContext.EntityOrg.OrgId &&
                n.ResourceId == _resourceId).FirstOrDefaultAsync();
            if (orgResource == null)
            {
                orgResource = new OrgResource
                {
                    ResourceId = _resourceId,
                    OrgId = _internalContext.EntityOrg.OrgId,
                    IsActive = isActive
                };
                _internalContext.CoreRepo.OrgResources.Add(orgResource);
            }

            // Needed for the existing-row path; for a newly added row it repeats the initializer
            // value.
            orgResource.IsActive = isActive;
            await _internalContext.CoreRepo.SaveChangesAsync();
        }

        /// <summary>
        /// The grant filter gets the id from the first result of _resources, not from _resourceId.
        /// </summary>
        public IGrant Grants => new GrantService(_internalContext, x => x.ResourceId == _resources.First().ResourceId);
        public IGroup Groups => new GroupService(_internalContext);
        public IUser Users => new UserService(_internalContext);

        internal ResourceInstanceService(string resourceName, InternalContext internalContext)
        {
            _internalContext = internalContext;
            // Runs a synchronous query at construction to turn the name into an id.
            _resourceId = internalContext.CoreRepo.Resources.Items
                .Where(n=>n.ResourceName==resourceName)
                .Select(n => n.ResourceId).FirstOrDefault();
            _resources = GetResources(internalContext, x => x.ResourceName == resourceName);
        }

        internal ResourceInstanceService(int resourceId, InternalContext internalContext)
        {
            _internalContext = internalContext;
            _resourceId = resourceId;
            _resources = GetResources(internalContext, x => x.ResourceId == resourceId);
        }

        private static IQueryable<Resource> GetResources(InternalContext internalContext, Expression<Func<Resource, bool>> expression)
        {
            return internalContext.CoreRepo.Resources.Items.Where(expression)
                .Include(x => x.ParentResource).Include(x => x.ChildResources).Include(x => x.Grants);
        }

        /// <summary>
        /// Gets all data related to the resource
        /// </summary>
        public async Task<ResourceDataDto> DataAsync()
        {
            _internalContext.ValidatePermissions();
            // FirstAsync throws when no resource matches; the entity is turned into the DTO by an
            // explicit conversion.
            return (ResourceDataDto)await _resources.FirstAsync();
        }

        /// <summary>
        /// Deletes the resource.
        /// </summary>
        public async Task DeleteAsync()
        {
            _internalContext.ValidatePermissions();
            var resource = await _resources.FirstAsync();
            _internalContext.CoreRepo.Resources.Delete(resource);
            await _internalContext.CoreRepo.SaveChangesAsync();
        }

        /// <summary>
        /// Updates a resource.
        /// </summary>
        public async Task<ResourceDataDto> UpdateAsync(ResourceUpdateDto item)
        {
            // throws validation errors
            await new ResourceUpdateDtoValidator().ValidateAndThrowAsync(item);
            _internalContext.ValidatePermissions();
            var resource = await _resources.FirstAsync();
            item.ApplyTo(resource, _internalContext.CoreRepo.Resources.Items);
            _internalContext.CoreRepo.Resources.Update(resource);
            await _internalContext.CoreRepo.SaveChangesAsync();
           // Reloads through DataAsync, which runs ValidatePermissions a second time.
           return await DataAsync();
        }

        /// <summary>
        /// True when the org user named may read this resource (the security service's grant rules).
        /// </summary>
        public async Task<bool> Access(string userName, string? instanceType = null, string? instanceName = null)
        {
            // No ValidatePermissions call here; the user is matched only within the current org by
            // org user name.
            var user = await UserItemDto.Select(_internalContext.CoreRepo.Users.Items)
                .FirstOrDefaultAsync(u => u.OrgId == _internalContext.EntityOrg.OrgId && u.OrgUserName == userName);
            var resource = await _resources.FirstOrDefaultAsync();
            if (user == null || resource == null) return false;
            try
            {
                // With no instance arguments the dictionary holds the resource name mapped to an
                // empty string; only an access-denied exception becomes false, and any other
                // exception propagates.
                _internalContext.Security.ValidateResourceAccess(user, resource, Permission.Read,
                    new Dictionary<string, string> { { instanceType ?? resource.ResourceName, instanceName ?? string.Empty } });
                return true;
            }
            catch (global::Common.Exceptions.AlsalioAccessDeniedException)
            {
                return false;
            }
        }
    }
}
