/*
 * Flat account row for a tree, with a flag for whether it has children.
 */
namespace BraroLio.Portal.Client.ViewModel.Account;

public class AccountNodeViewModel
{
	public int AccountId { get; set; }
	public string AccountNumber { get; set; }
	public string PhysicalAddress { get; set; }
	public string SiteCode { get; set; }
	public bool IsHasChild { get; set; }
}
