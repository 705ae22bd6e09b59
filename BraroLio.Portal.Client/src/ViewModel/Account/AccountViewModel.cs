using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.ViewModel.Account;

/// <summary>
/// One row of the account list.
/// </summary>
public class AccountViewModel
{
    public string AccountNumber { get; set; } = string.Empty;
    public string AccountName { get; set; } = string.Empty;
    public string AccountStatus { get; set; } = string.Empty;
    public string SiteCode { get; set; } = string.Empty;
    public string PhysicalAddress { get; set; } = string.Empty;
    public decimal AccountBalance { get; set; }
    /// <summary>
    /// Starts empty and is never null unless set so, so it can be bound without a null check.
    /// </summary>
    public List<LabelItemDto> Labels { get; set; } = [];
    public DateTime ActualStartDate { get; set; }
    public DateTime ActualEndDate { get; set; }
}
