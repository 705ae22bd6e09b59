namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// Any entities that sit under org authority must implement this interface to get
/// correct authority level check.
/// </summary>
public interface IOrgEntity
{
    /// <summary>
    /// Authority checks scope this entity by the organisation it belongs to.
    /// </summary>
    int OrgId { get; set; }
}
