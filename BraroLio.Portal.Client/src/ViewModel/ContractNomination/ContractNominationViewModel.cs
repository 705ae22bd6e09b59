/*
 * Row for one contract nomination, with volume, price, status, the forced and counter-offer flags,
 * and the last update time.
 */
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Client.ViewModel.ContractNomination;
public class ContractNominationViewModel
{
	public int ContractNominationId { get; set; }
	public string NominationNumber { get; set; }
	public string PurchaseGroupName { get; set; }
	public string ProductPeriodCode { get; set; }
	/// <summary>
	/// Volume may be null, but price cannot be null and reads zero when unset.
	/// </summary>
	public int? NominationVolume { get; set; }
	public decimal NominationPrice { get; set; }
	public NominationStatusEnum NominationStatus { get; set; }
	public bool ForcedNomination { get; set; }
	public bool CounterOfferNomination { get; set; }
	/// <summary>
	/// A UTC timestamp, going by its name.
	/// </summary>
	public DateTime LastUpdatedTimeStampUtc { get; set; }
}
