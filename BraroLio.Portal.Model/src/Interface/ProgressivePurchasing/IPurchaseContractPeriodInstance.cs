/*
 * Purchase contract period instance that adds one operation: updating its environment certificate
 * period from a request DTO and returning the updated period data.
 */
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public interface IPurchaseContractPeriodInstance : IEntityInstance<PurchaseContractPeriodDataDto, PurchaseContractPeriodUpdateDto>
{
    /// <summary>
    /// Update Certificate Period.
    /// </summary>
    /// <param name="requestDto"></param>
    /// <returns></returns>
    Task<PurchaseContractPeriodDataDto> UpdateEnvironmenCertificatePeriodAsync(PurchaseContractEnvironmentCertificatePeriodUpdateDto requestDto);
}
