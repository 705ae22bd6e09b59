namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The collection of orgs; an org is picked by its code.
/// </summary>
public interface IOrg : IEntity<IOrgInstance, OrgDataDto, OrgUpdateDto, OrgQueryDto, OrgItemDto>
{
}
