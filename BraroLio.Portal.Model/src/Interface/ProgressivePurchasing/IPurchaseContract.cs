/*
 * Declares the purchase contract service contract for dependency injection, inheriting the generic
 * entity operations over the contract DTO types and adding an asynchronous paged query that lists
 * product items.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;


namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    /// <summary>
    /// Purchasing Contract Interface for Dependency injection container
    /// </summary>
    public interface IPurchaseContract : IEntity<IPurchaseContractInstance, PurchaseContractDataDto
    , PurchaseContractCreateDto ,PurchaseContractQueryDto, PurchaseContractItemDto>
    {
        Task<QueryResult<PpProductItemDto>> ListProductsAsync( PpProductQueryDto queryRequest);
    }
}
