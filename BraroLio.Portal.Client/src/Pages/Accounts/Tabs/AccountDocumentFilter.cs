/*
 * Groups an account number, an optional document type and a MudBlazor date range into one mutable
 * filter object.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Client.Pages.Accounts.Tabs;

public class AccountDocumentFilter
{
	public string AccountNumber { get; set; }

	public AccountDocumentType? DocumentType { get; set; }

	public MudBlazor.DateRange DateRange { get; set; }
}
