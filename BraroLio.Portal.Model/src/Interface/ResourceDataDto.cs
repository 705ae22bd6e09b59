using System.Linq.Expressions;
using System.Text.Json.Serialization;
using FluentValidation;
using BraroLio.Portal.Model.Entities;
using Common.Exceptions;
using Common.Models;

namespace BraroLio.Portal.Model.Interface;


// Simple DTO for returning resource data
public class ResourceDataDto
{
    public int ResourceId { get; set; }
    public string ResourceName { get; set; } = string.Empty;
    public string ParentResourceName { get; set; } = string.Empty;
    public int? ParentResourceId { get; set; }

    /// <summary>
    ///  Explicit conversion operator to convert from Entity to a ResourceDataDto.
    /// </summary>
    public static explicit operator ResourceDataDto(Resource v)
    {
        // A parent that is not loaded gives an empty name, not null.
        return new ResourceDataDto
        {
            ResourceId = v.ResourceId,
            ResourceName = v.ResourceName,
            ParentResourceName = v.ParentResource?.ResourceName ?? string.Empty,
            ParentResourceId = v.ParentResourceId
        };
    }


}

// Simple DTO for returning full resource data
public class ResourceItemDto
{

    public int ResourceId { get; set; }
    public string ResourceName { get; set; } = string.Empty;
    public string ParentResourceName { get; set; } = string.Empty;
    public int? ParentResourceId { get; set; }
    public bool IsActive { get; set; }

}



// Simple DTO for updating resource status
public class ResourceStatusDto
{
    public int ResourceId { get; set; }
    public bool IsActive { get; set; }

}

// Simple DTO for updating resource data
public class ResourceUpdateDto
{
    public string? ResourceName { get; set; }
    public string? ParentResourceName { get; set; }
    public int? ParentResourceId { get; set; }




    // Method to apply updates to an Entity
    public void ApplyTo(Resource entity, IQueryable<Resource>? resources)
    {

        // A null name leaves the existing name untouched, while an empty string overwrites it.
        if (ResourceName != null)
        {
            entity.ResourceName = ResourceName;
        }

        // The parent changes only when an id is supplied, and this DTO gives no way to clear an
        // existing parent.
        if (ParentResourceId != null)
        {
            // The id is assigned before the lookup, so if the lookup throws, the entity has
            // already been changed.
            entity.ParentResourceId = (int)ParentResourceId;
            // Throws when the resources are null or the parent id does not exist, passing the new
            // resource name into the exception.
            var resource = resources?.Where(x => x.ResourceId == ParentResourceId).FirstOrDefault() ?? throw new AlsalioInvalidReferenceException(ResourceName, new ExceptionContext(default(Guid?), null));
            // Sets the navigation too, so it agrees with ParentResourceId.
            entity.ParentResource = resource;
        }


    }
}
