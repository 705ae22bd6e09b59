namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// Marks an entity read from an org's external system.
/// </summary>
public interface IExternalOrgEntity
{
}
