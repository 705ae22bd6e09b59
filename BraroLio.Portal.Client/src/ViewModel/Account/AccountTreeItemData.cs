/*
 * Account tree node whose child nodes sit in a set.
 */
namespace BraroLio.Portal.Client.ViewModel.Account;
public class AccountTreeItemData
{
	public int AccountId { get; set; }
	public string AccountNumber { get; set; }
	public string PhysicalAddress { get; set; }
	public string SiteCode { get; set; }
	public bool CanExpand { get; set; }
	/// <summary>
	/// Starts null because the constructor never creates it. The class does not override equality,
	/// so the set compares items by reference.
	/// </summary>
	public HashSet<AccountTreeItemData> TreeItems { get; set; }
	/// <summary>
	/// Only the id is required, and canExpand defaults to true.
	/// </summary>
	public AccountTreeItemData(
		int id,
		string accountNumber = null,
		string siteCode = null,
		string physicalAddress = null,
		bool canExpand = true)
	{
		AccountId = id;
		AccountNumber = accountNumber;
		SiteCode = siteCode;
		PhysicalAddress = physicalAddress;
		CanExpand = canExpand;
	}
}
