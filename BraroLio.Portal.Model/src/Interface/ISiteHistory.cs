namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The history of the sites of an org, or of one site.
/// </summary>
public interface ISiteHistory : IEntity<IEntityInstance<SiteHistoryDataDto, SiteHistoryUpdateDto>, SiteHistoryDataDto, SiteHistoryUpdateDto, SiteHistoryQueryDto, SiteHistoryItemDto>
{
}
