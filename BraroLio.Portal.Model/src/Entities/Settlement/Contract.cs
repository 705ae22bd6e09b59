/*
 * Maps Settlement.Contracts rows holding a contract name, org code and region, each defaulting to
 * an empty string. PurchaseSwaps holds the swaps that reference this contract through their
 * Contract navigation.
 */
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities.Settlement;

[Table("Contracts", Schema = "Settlement")]
public partial class Contract
{
    [Key]
    public int ContractId { get; set; }

    public string ContractName { get; set; } = string.Empty;

    public string OrgCode { get; set; } = string.Empty;

    public string Region { get; set; } = string.Empty;

    [InverseProperty("Contract")]
    public virtual ICollection<ProgressivePurchasing.PurchaseSwap> PurchaseSwaps { get; set; } = new List<ProgressivePurchasing.PurchaseSwap>();
}
