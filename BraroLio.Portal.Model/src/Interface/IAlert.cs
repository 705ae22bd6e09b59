/*
 * Alert service that adds a related-alert lookup by integer id to the generic entity operations.
 */
namespace BraroLio.Portal.Model.Interface;

public interface IAlert : IEntity<IAlertInstance, AlertDataDto, AlertCreateDto, AlertQueryDto, AlertItemDto>
{
    Task<RelatedAlert> GetRelatedAlertAsync(int ppGroupId);
}
