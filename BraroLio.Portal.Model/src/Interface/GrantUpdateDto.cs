using Common.Exceptions;
using Common.Models;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// Defines a request contract to update an existing <see cref="Grant"/>.
/// </summary>
public class GrantUpdateDto
{
    /// <summary>
    /// Stores the permission.
    /// </summary>
    public Permission? Permission { get; set; }
    /// <summary>
    /// Gets or sets an updated value describing when the corresponding <see cref="Grant"/> will expire.
    /// </summary>
    public DateTime? ExpiresDateTimeUtc { get; set; }
    /// <summary>
    /// Declares or reteracts the right to deny the permission even where an authorisation
    /// exists at a higher level in the security hierarchy.
    /// </summary>
    public bool? Deny { get; set; }
    /// <summary>
    /// Declares or reteracts the right to clear the permission even where an denial
    /// exists at a higher level in the security hierarchy.
    /// </summary>
    /// <value>
    /// <c>true</c> to clear an higher level denial; otherwise, <c>false</c>.
    /// </value>
    public bool? Clear { get; set; }
    /// <summary>
    /// Gets or sets a value that indicates the name of the <see cref="Group"/> to switch the
    /// <see cref="Grant"/> to.
    /// </summary>
    public string? GroupName { get; set; }
    /// <summary>
    /// Gets or set a value that indicates the id of the <see cref="Group"/> to switch the 
    /// <see cref="Grant"/> to.
    /// </summary>
    public int? GroupId { get; set; }
    /// <summary>
    /// Gets or sets a value that indicates the name of the <see cref="Resource"/> to
    /// switch the <see cref="Grant"/> to.
    /// </summary>
    public string? ResourceName { get; set; }
    /// <summary>
    /// Gets or sets a value that indicates the id of the <see cref="Resource"/> to
    /// switch the <see cref="Grant"/> to.
    /// </summary>
    public int? ResourceId { get; set; }
    /// <summary>
    /// Applies the changes represented by this update instance to the specified 
    /// <paramref name="entity"/>. Each groups and resources included in the repsonse is checked against the current groups 
    /// and resources. A repsonse fails should any of those checks fail.
    /// </summary>
    /// <param name="entity">The entity to update.</param>
    /// <param name="groups">An query expression that, when enumerated, produces a stream of valid groups.</param>
    /// <param name="resources">Am query expression that, when enumerated, produces a stream of valid resources.</param>
    /// <returns>
    ///  Returns the updated entity.
    /// </returns>
    /// <exception cref="AlsalioInvalidReferenceException">
    /// Cannot update Grant due to the change of group. The specified group name does not exist. | groupName
    /// or
    /// Cannot update Grant due to the change of group. The specified group id does not exist. | groupId
    /// or
    /// Cannot update Grant due to the change of resource. The specified resource name does not exist. | resourceName
    /// or
    /// Cannot update Grant due to the change of resource. The specified resource id does not exist. | resourceId
    /// </exception>
    public void ApplyTo(Grant entity,
                        IQueryable<Group> groups,
                        IQueryable<Resource> resources)
    {
        // A null field leaves that value on the entity unchanged, so a partial update only sends
        // what changes.
        if (this.Permission != null)
            entity.Permission = Permission.Value;

        if (ExpiresDateTimeUtc != null)
            entity.ExpiresDateTimeUtc = ExpiresDateTimeUtc.Value;

        if (Deny != null)
            entity.Deny = Deny.Value;

        if (Clear != null)
            entity.Clear = Clear.Value;

        // Groups are looked up first by name, then by id; when both are given, the group found by
        // id wins.
        if (GroupName != null)
        {
            // If names repeat, the first match returned by the query is used.
            var group = groups.Where(x => x.GroupName == GroupName).FirstOrDefault();

            // An unknown name throws, but only after the scalar fields above have already changed
            // the entity.
            if (group == null)
                throw new AlsalioInvalidReferenceException(GroupName!, new ExceptionContext(default(Guid?), null));

            // Sets the navigation, not GroupId, so the key follows when changes are saved.
            entity.Group = group;
        }

        // Runs even after a name match, so an id naming another group replaces it.
        if (GroupId != null)
        {
            var group = groups.Where(x => x.GroupId == GroupId).FirstOrDefault();

            if (group == null)
                throw new AlsalioInvalidReferenceException(GroupId.Value.ToString(), new ExceptionContext(default(Guid?), null));

            entity.Group = group;
        }

        // Resources use the same name-then-id order as groups, and the id wins.
        if (ResourceName != null)
        {
            var resource = resources.Where(x => x.ResourceName == ResourceName).FirstOrDefault();

            // Changes to the permission, expiry, flags and group made earlier stay on the entity
            // when this throws.
            if (resource == null)
                throw new AlsalioInvalidReferenceException(ResourceName!, new ExceptionContext(default(Guid?), null));

            entity.Resource = resource;
        }

        // Runs even after a name match, so an id naming another resource replaces it.
        if (ResourceId != null)
        {
            var resource = resources.Where(x => x.ResourceId == ResourceId).FirstOrDefault();

            if (resource == null)
                throw new AlsalioInvalidReferenceException(ResourceId.Value.ToString(), new ExceptionContext(default(Guid?), null));

            entity.Resource = resource;
        }
    }
}
