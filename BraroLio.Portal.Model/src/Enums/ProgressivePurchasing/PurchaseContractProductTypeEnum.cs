/*
 * Contract product kinds 1 and 2; Energy follows EnvironmentCertificate implicitly.
 */
namespace BraroLio.Portal.Model.Enums.ProgressivePurchasing
{
    public enum PurchaseContractProductTypeEnum
    {
        EnvironmentCertificate = 1,
        Energy
    }
}
