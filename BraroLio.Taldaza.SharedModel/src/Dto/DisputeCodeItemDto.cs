/*
 * Carries one dispute code record as a flat object, built from the DisputeCode model by an
 * explicit cast that copies each of its seven fields one to one.
 */
namespace BraroLio.Taldaza.SharedModel.Dto;

public class DisputeCodeItemDto
{
    public int DisputeCodeId { get; set; }

    public string Code { get; set; } = string.Empty;

    public Enums.eDisputeCodeCategory Category { get; set; }

    public string Name { get; set; } = string.Empty;

    public bool AutoRaiseRequired { get; set; }

    public string Description { get; set; } = string.Empty;

    public decimal Priority { get; set; }

    /// <summary>
    /// Callers must write the cast; a null v throws as soon as its first property is read.
    /// </summary>
    public static explicit operator DisputeCodeItemDto(Models.DisputeCode v)
    {
        return new DisputeCodeItemDto
        {
            DisputeCodeId = v.DisputeCodeId,
            Code = v.Code,
            Category = v.Category,
            Name = v.Name,
            AutoRaiseRequired = v.AutoRaiseRequired,
            Description = v.Description,
            Priority = v.Priority
        };
    }
}
