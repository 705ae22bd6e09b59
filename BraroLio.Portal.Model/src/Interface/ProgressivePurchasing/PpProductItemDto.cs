/*
 * Defines the compact product row used in lists, with a nested market reference holding only an id
 * and code, plus a helper that tests a contract product type.
 */
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    /// <summary>
    /// A PpProductItemDto class for printing, listing, creating and editing situation
    /// </summary>
    public class PpProductItemDto
    {
        public int ProductId { get; set; }
        public string? ProductCode { get; set; }
        public string? ProductName { get; set; }
        public string? Region { get; set; }
        public ProductPeriodEnum? DatePeriod { get; set; }
        public string? Unit { get; set; }
        public DateOnly AvailableFrom { get; set; }
        public DateOnly AvailableTo { get; set; }
        /// <summary>
        /// Not initialised, so Market stays null until it is mapped.
        /// </summary>
        public PpProductItemMarketDto Market { get; set; }
    }

    public class PpProductItemMarketDto
    {
        public int MarketId { get; set; }
        public string MarketCode { get; set; } = string.Empty;
    }

    public static class ProductTypeDtoHelper
    {
        /// <summary>
        /// Returns true only for EnvironmentCertificate; every other value, including numbers cast
        /// outside the enum, returns false.
        /// </summary>
        public static bool IsECProductType(PurchaseContractProductTypeEnum productType)
        {
            return productType == PurchaseContractProductTypeEnum.EnvironmentCertificate;
        }
    }
}
