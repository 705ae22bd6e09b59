namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// One swap contract.
/// </summary>
public interface ISwapContractInstance : IEntityInstance<ISwapContract.SwapContractDataDto, ISwapContract.SwapContractUpdateDto>
{
}
