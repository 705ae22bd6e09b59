/*
 * Two shapes of a contract record. ContractItemDto holds the flat contract and import-status
 * fields. ContractDataDto repeats those fields, adds IsError, and carries the contract's component
 * mappings, rates and site mappings as child lists. Nothing here copies between the two shapes or
 * checks that the child rows share the parent's ContractId.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel
{
    public class ContractItemDto
    {
        public int ContractId { get; set; }

        public string? OrgCode { get; set; }

        public string? ContractName { get; set; }

        public string? Region { get; set; }

        public string? GlAccountCode { get; set; }

        public string? MeterType { get; set; }

        public string? Profile { get; set; }

        public string? ExternalMarginRateCard { get; set; }

        public string? ExternalRetailRateCard { get; set; }

        public string? ExternalRetailProduct { get; set; }

        public bool AutoImport { get; set;}

        public bool ProgressivePurchaseSupported { get; set; }

        public string? ImportSource { get; set; }

        public string? ExternalMarginProduct { get; set; }

        /// <summary>
        /// Margin is nullable, so an unset margin can be told apart from zero.
        /// </summary>
        public decimal? Margin { get; set; }

        public string? LogTxt { get; set; }

        public bool SuccessfulImport { get; set; }

        public DateTime? LastImportRunDate { get; set; }
    }

    public class ContractDataDto
    {
        public int ContractId { get; set; }

        public string? OrgCode { get; set; }

        public string? ContractName { get; set; }

        public string? Region { get; set; }

        public string? GlAccountCode { get; set; }

        public string? MeterType { get; set; }

        public string? Profile { get; set; }

        public string? ExternalMarginRateCard { get; set; }

        public string? ExternalRetailRateCard { get; set; }

        public string? ExternalRetailProduct { get; set; }

        public bool AutoImport { get; set; }

        public bool ProgressivePurchaseSupported { get; set; }

        public string? ImportSource { get; set; }

        public string? ExternalMarginProduct { get; set; }

        public decimal? Margin { get; set; }

        public string? LogTxt { get; set; }

        /// <summary>
        /// Present only on ContractDataDto; ContractItemDto has no error flag.
        /// </summary>
        public bool IsError { get; set; }

        public bool SuccessfulImport { get; set; }

        public DateTime? LastImportRunDate { get; set; }

        /// <summary>
        /// Each collection starts as an empty List, so reading it on a new instance gives zero
        /// items rather than null, unless a setter replaces it with null.
        /// </summary>
        public virtual ICollection<ContractComponentMappingDto> ContractComponentMappings { get; set; } = new List<ContractComponentMappingDto>();

        public virtual ICollection<ContractRateDto> ContractRates { get; set; } = new List<ContractRateDto>();

        public virtual ICollection<ContractSiteMappingDto> ContractSiteMappings { get; set; } = new List<ContractSiteMappingDto>();
    }
}
