/*
 * Builds the nested dashboard data. A purchase contract holds a list of contract periods, and
 * PurchaseContractPeriodDto holds its contract nominations. TradeOrderDto carries a price, volume
 * and reference. The list and string properties start as empty values rather than null, so callers
 * can add items straight away. PpDashboardDataDto declares no members.
 */
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    using System.Collections.Generic;

    public class TradeOrderDto
    {
        public decimal Price { get; set; }
        public decimal Volume { get; set; }
        public string RefDetails { get; set; } = string.Empty;
    }

    public class PurchaseContractDto
    {
        public int PurchaseContractId { get; set; }        
                        
        public string ContractNumber { get; set; } = string.Empty;

        public string? ProductName { get; set; }

        public int ProductId { get; set; }
        public decimal Volume { get; set; }
        /// <summary>
        /// Starts as an empty list, so a contract with no periods serialises as an empty array
        /// rather than null.
        /// </summary>
        public List<PurchaseContractPeriodDataDto> PurchaseContractPeriods { get; set; } = new ();
    }

    public class ContractNominationDto
    {
        public int ContractNominationID { get; set; }
        public int ProductPeriodId { get; set; }

        public string? PeriodCode { get; set; }

        public string? Status { get; set; }
        public string? ProductName { get; set; }
        public string? NominationNumber { get; set; }
        public decimal NominationPrice { get; set; }
        public decimal? NominationVolume { get; set; }
        public DateTime CreatedUtc { get; set; }
    }

    public class PurchaseContractPeriodDto
    {
        public int ProductPeriodId { get; set; }
        public int PurchaseContractPeriodId { get; set; }
        public string? PeriodCode { get; set; } 
        public decimal Volume { get; set; }
        public bool IsProductPeriodSuspended { get; set; }

        /// <summary>
        /// Starts as an empty list, so a period with no nominations can be appended to without a
        /// null check.
        /// </summary>
        public List<ContractNominationDto> ContractNominations { get; set; } = new ();
    }

    public class PpDashboardDataDto
    {

    }
}
