/*
 * Contract summary of number, product code, purchase group, region and status, all held as
 * strings.
 */
namespace BraroLio.Portal.Client.ViewModel.Contract;
public class ContractViewModel
{
	public string ContractNumber { get; set; }
	public string ProductCode { get; set; }
	public string ProgressivePurchaseGroup { get; set; }
	public string Region { get; set; }
	public string Status { get; set; }
}
