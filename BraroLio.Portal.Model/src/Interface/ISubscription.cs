namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The subscriptions of a user.
/// </summary>
public interface ISubscription : IEntity<IEntityInstance<SubscriptionDataDto, SubscriptionUpdateDto>, SubscriptionDataDto, SubscriptionUpdateDto, SubscriptionQueryDto, SubscriptionItemDto>
{
}
