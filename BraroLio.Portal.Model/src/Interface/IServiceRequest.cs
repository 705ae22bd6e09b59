namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The service requests of an org, account or site.
/// </summary>
public interface IServiceRequest : IEntity<IEntityInstance<ServiceRequestDataDto, ServiceRequestUpdateDto>, ServiceRequestDataDto, ServiceRequestUpdateDto, ServiceRequestQueryDto, ServiceRequestItemDto>
{
}
