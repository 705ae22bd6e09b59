using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// Provides methods for managing swap contracts in the Progressive Purchasing module.
/// This interface extends <see cref="IEntity{TInstance, TData, TUpdate, TQuery, TItem}"/>
/// offering basic CRUD operations for swap contracts.
/// </summary>
/// <remarks>
/// The Progressive Purchasing module helps users manage their energy market strategies.
/// </remarks>
public interface ISwapContract : IEntity<ISwapContractInstance,
    ISwapContract.SwapContractDataDto, ISwapContract.SwapContractUpdateDto, ISwapContract.SwapContractQueryDto, ISwapContract.SwapContractItemDto>
{
    /// <summary>
    /// Represents a data item for ContractName, which includes a contract identifier and contract name. This class is used to encapsulate contract data for various operations such as display, selection, or as a summary view derived from Contracts.
    /// </summary>
    /// <remarks>
    /// The <see cref="SwapContractItemDto"/> class captures key attributes:
    /// <list type="bullet">
    /// <item><description><see cref="SwapContractItemDto.ContractId"/> - A unique identifier for the Contract Period.</description></item>
    /// <item><description><see cref="SwapContractItemDto.ContractName"/> - The name of the Contract Period.</description></item>
    /// </list>
    /// </remarks>
    public class SwapContractItemDto
    {
        /// <summary>
        /// Identifies the contract, with OrgCode giving the owning organisation.
        /// </summary>
        public int ContractId { get; set; }
        public string OrgCode { get; set; }
        public string ContractName { get; set; }
    }

    /// <summary>
    /// Represents a query DTO for data items, which includes query parameters such as contract name and region. This class is used to query data items based on specific criteria.
    /// </summary>
    /// <remarks>
    /// The <see cref="SwapContractQueryDto"/> class captures key attributes:
    /// <list type="bullet">
    /// <item><description><see cref="SwapContractQueryDto.ContractName"/> - filter by contract name for query.</description></item>
    /// <item><description><see cref="SwapContractQueryDto.Region"/> - filter by region for query.</description></item>
    /// </list>
    /// </remarks>
    public class SwapContractQueryDto : QueryRequest
    {
        /// <summary>
        /// Every filter is optional, and a null filter is not applied.
        /// </summary>
        public string? ContractName { get; set; }
        public string? Region { get; set; }
        public string? OrgCode { get; set; }
        public DateTime? PpContractStartDate { get; set; }
        public DateTime? PpContractEndDate { get; set; }
    }

    /// <summary>
    /// Represents a data transfer object for swap contract items.
    /// </summary>
    public class SwapContractDataDto
    {
        /// <summary>
        /// Carries the same fields as the item DTO.
        /// </summary>
        public int ContractId { get; set; }
        public string OrgCode { get; set; }

        public string ContractName { get; set; }

    }
    /// <summary>
    /// Represents a data transfer object (DTO) for swap contracts on update operations.
    /// </summary>
    public class SwapContractUpdateDto
    {
    }
    /// <summary>
    /// Validates properties of <see cref="SwapContractUpdateDto"/>.
    /// </summary>
    public class SwapContractUpdateDtoValidator : AbstractValidator<SwapContractUpdateDto>
    {
        /// <summary>
        /// The validator has no rules, so every update passes.
        /// </summary>
        public SwapContractUpdateDtoValidator()
        {
        }
    }

    /// <summary>
    /// The validator has no rules, so every query passes.
    /// </summary>
    public class SwapContractQueryDtoValidator : AbstractValidator<SwapContractQueryDto>
    {
        /// <summary>
        /// Leaving this empty means no query filter is ever rejected.
        /// </summary>
        public SwapContractQueryDtoValidator()
        {
        }
    }
}
