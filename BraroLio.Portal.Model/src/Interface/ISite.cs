namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The sites of an org or account.
/// </summary>
public interface ISite : IEntity<ISiteInstance, SiteDataDto, SiteUpdateDto, SiteQueryDto, SiteItemDto>
{
}
