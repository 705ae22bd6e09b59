/*
 * Collects one progressive-purchase nomination for a contract period and creates it through the
 * org API, inside a MudBlazor dialog whose markup is built by hand in BuildRenderTree.
 * OnInitializedAsync loads the period volumes, the contract, market data and the current user,
 * prefills from a related nomination when one is given, and then clears Disabled so the form
 * replaces the loading spinner. Submit validates the form and asks for confirmation when the price
 * is outside 90–110% of the last trade price or the time is outside the trading window. It then
 * requires an SMS OTP before it creates the nomination and closes the dialog with the result. The
 * contract's product type decides which fields and validators render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using MudBlazor;
using System.Runtime.CompilerServices;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Dialogs;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards;
/// <summary>
/// The Authorize attribute requires an authorized user for this component; it reads its
/// MudDialogInstance and org service from the cascade.
/// </summary>
[Authorize]
public class BuyPurchaseOrderDialog : ComponentBase
{
	/// <summary>
	/// Selects the period whose volumes feed the summary bars, and is sent as
	/// PurchaseContractPeriodId on the created nomination.
	/// </summary>
	[Parameter, EditorRequired]
	public int PurchaseContractPeriodId { get; set; }

	/// <summary>
	/// Loads the contract, which supplies the product type, group name, periods and products that
	/// validation and rendering read.
	/// </summary>
	[Parameter, EditorRequired]
	public string PurchaseContractCode { get; set; } = string.Empty;

	/// <summary>
	/// Passed unchanged to the SMS send call and to the OTP dialog; optional and empty by default.
	/// </summary>
	[Parameter]
	public string OrgCode { get; set; } = string.Empty;

	/// <summary>
	/// Loads market data, finds the matching contract period in ValidateVolume, and is shown in the
	/// read-only tranche field.
	/// </summary>
	[Parameter, EditorRequired]
	public string ProductPeriodCode { get; set; } = string.Empty;

	/// <summary>
	/// When non-empty, OnInitializedAsync prefills volume, price and end date from this nomination,
	/// the Good For Day checkbox is hidden, and the value is sent on the new nomination.
	/// </summary>
	[Parameter, EditorRequired]
	public string RelatedNominationNumber { get; set; } = string.Empty;

	/// <summary>
	/// While true, the End Date picker is disabled, so the end date stays at what
	/// OnInitializedAsync set; the Good For Day checkbox flips it.
	/// </summary>
	public bool IsGoodDate { get; set; } = true;

	[Inject]
	private ISnackbar Snackbar { get; set; }

	[Inject]
	private AlsalioPortalService PortalService { get; set; }

	[Inject]
	protected IDialogService Dialog { get; set; }

	/// <summary>
	/// Awaited once in OnInitializedAsync; when absent, initialization stops early and the dialog
	/// stays on its loading view.
	/// </summary>
	[CascadingParameter]
	public Task<OrgService> OrgServiceProvider { get; set; }

	/// <summary>
	/// Used to close the dialog with the created nomination, or to cancel it from the Cancel button
	/// or when the OTP dialog is cancelled.
	/// </summary>
	[CascadingParameter]
	private MudDialogInstance MudDialog { get; set; }

	private OrgService OrgService { get; set; }

	/// <summary>
	/// Assigned by the component reference capture on the MudForm during render; Submit validates
	/// through it, and the Submit button only renders after loading, once the form exists.
	/// </summary>
	private MudForm _form = null!;
	/// <summary>
	/// Starts true so only the loading spinner renders; OnInitializedAsync sets it false after its
	/// last load, which shows the form and the action buttons.
	/// </summary>
	public bool Disabled { get; set; } = true;
	/// <summary>
	/// Null until OnInitializedAsync fills it, which keeps IsECProductType false until then.
	/// </summary>
	private PurchaseContractDataDto _contractDataDto;

	public PurchaseContractPeriodDataDto SelectedppDashboardItemDto { get; set; }
	/// <summary>
	/// Form model bound by every input field and read by Submit to build the create request.
	/// </summary>
	public BuyPurchaseOrderDialog.SelectedPPOrderDetails selectedPPOrderDetails = new();
	/// <summary>
	/// Held in AEST and converted back by ToUtc at submit; a null value makes ToUtc use the current
	/// UTC time.
	/// </summary>
	private DateTime? _endDate { get; set; }

	/// <summary>
	/// Toggled by the voluntary checkbox that only EC product types show; while true the voluntary
	/// volume and price fields render, and the value is sent as IsVoluntaryPurchaseRequired.
	/// </summary>
	public bool ShouldRequireVoluntaryPurchase { get; set; } = false;

	/// <summary>
	/// Chosen by GetWarningMessage when outside the trading window and the AEST hour is 11 through
	/// 15.
	/// </summary>
	private const string OutsideTradingHoursFrom11amTo3pmMessage = "Given that you are submitting outside the nomination time, it is up to traders' discretion to action on this. Do you wish to continue?";
	/// <summary>
	/// Chosen for every other out-of-window hour, including hours before the window opens.
	/// </summary>
	private const string OutsideTradingHoursAfter3pmMessage = "Given that you have submitted outside the nomination time, it is up to trader’s discretion to action on this. Do you wish to continue?";

	/// <summary>
	/// Trading window bounds, set only by the static constructor.
	/// </summary>
	private static DateTime _tradingStartTime;
	private static DateTime _tradingEndTime;

	/// <summary>
	/// Runs once per process when the type is first used, so both bounds come from that day's date
	/// and are not recomputed later. Each bound is the UTC date at midnight passed through
	/// ConvertUtcToAest, plus 10 and 11 hours respectively.
	/// </summary>
	static BuyPurchaseOrderDialog()
	{
		_tradingStartTime = DateTime.UtcNow.Date.ConvertUtcToAest().AddHours(10);
		_tradingEndTime = DateTime.UtcNow.Date.ConvertUtcToAest().AddHours(11);
	}

	/// <summary>
	/// Loads everything the dialog shows, in order: the org service, the period's volume figures,
	/// the current user, the contract, market data for ProductPeriodCode and, if given, the related
	/// nomination. Disabled is cleared only after the last of these awaits completes.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		await base.OnInitializedAsync();
		// Without the cascading provider nothing loads and Disabled stays true, so only the
		// spinner shows.
		if (OrgServiceProvider is null)
		{
			return;
		}
		OrgService = await OrgServiceProvider;

		// When this returns null, the volume figures keep their default of zero and the bars
		// render nothing.
		SelectedppDashboardItemDto = await OrgService.Api.PurchaseContractPeriod[PurchaseContractPeriodId].DataAsync();
		if (SelectedppDashboardItemDto != null)
		{
			PurchaseVolume = SelectedppDashboardItemDto.PurchasedVolume;
			PurchasedVolumePercentage = SelectedppDashboardItemDto.PurchasedVolumePercentage();
			PendingVolume = SelectedppDashboardItemDto.PendingVolume;
			PendingVolumePercentage = SelectedppDashboardItemDto.PendingVolumePercentage();
			RemainingVolumePercentage = SelectedppDashboardItemDto.RemainingVolumePercentage();
			// Total minus purchased and pending, with the cast dropping any fraction: 100 total,
			// 40.5 purchased and 20 pending give 39.5, stored as 39. ValidateVolume caps non-EC
			// volumes at this figure.
			RemainingVolume = (int)(SelectedppDashboardItemDto.Volume - (SelectedppDashboardItemDto.PurchasedVolume + SelectedppDashboardItemDto.PendingVolume));
			// Takes the text after the first slash of ProductUnit, so a unit such as "$/MWh"
			// yields "MWh".
			PeriodUnit = SelectedppDashboardItemDto?.ProductUnit.Split("/")[1] ?? "MWh";
		}
		_user = OrgService.UserDataDto;
		_contractDataDto = await OrgService.Api.PurchaseContract[PurchaseContractCode].DataAsync();
		_marketData = await OrgService.Parent.Api.Core.PpProductPeriod[ProductPeriodCode].GetMarketDataAsync();
		// Default end date is the current AEST time; the related-nomination branch below overrides
		// it.
		_endDate = DateTime.UtcNow.ConvertUtcToAest();

		if (!string.IsNullOrEmpty(RelatedNominationNumber))
		{
			var relatedNomination = await OrgService.Api.ContractNomination[RelatedNominationNumber].DataAsync();

			// A null nomination volume stays null; otherwise the cast to int drops any fraction.
			this.selectedPPOrderDetails.Volume = relatedNomination.NominationVolume is null ? null : (int)relatedNomination.NominationVolume.Value;
			this.selectedPPOrderDetails.Price = relatedNomination.NominationPrice;
			// The expiry is stored in UTC and converted to AEST so the picker and ToUtc work in
			// the same zone.
			_endDate = relatedNomination.ExpiryDateTimeUtc.ConvertUtcToAest();
		}
		// Must stay last, since the form reads _contractDataDto and _user as soon as it renders.
		Disabled = false;
	}

	/// <summary>
	/// Bound to the voluntary checkbox; the next render adds or removes the voluntary fields.
	/// </summary>
	private void OnSelectedVoluntaryRequireChanged(bool value)
	{
		ShouldRequireVoluntaryPurchase = value;
	}

	private void OnSelectedChanged(bool value)
	{
		IsGoodDate = value;
	}

	/// <summary>
	/// While true, the Submit button is replaced by a disabled "Loading.." button that has no click
	/// handler.
	/// </summary>
	public bool isButtonDisabled { get; set; } = false;



	/// <summary>
	/// Runs form validation, the optional warning confirmation, OTP verification and then the
	/// create call, each step gating the next, so an OTP is sent only for valid, confirmed input.
	/// Returns false when a step stops submission; returns true after the create attempt, whether
	/// it succeeded or showed an error snackbar.
	/// </summary>
	private async Task<bool> Submit()
	{
		// Set before the first await so the render that follows shows the disabled button and a
		// second click cannot start another submission.
		isButtonDisabled = true;
		// Runs every rendered field's Required check and Validation function; IsValid reflects the
		// outcome.
		await _form.Validate();
		if (!_form.IsValid)
		{
			isButtonDisabled = false; 
			return false;
		}
		// Empty when no warning applies; otherwise one or two messages joined with HTML breaks.
		var warningMessage = GetWarningMessage();

		if (!string.IsNullOrEmpty(warningMessage))
		{
			// Declining or closing the confirmation stops submission and re-enables the button.
			if (!await ShowWarningDialog(warningMessage))
			{
				isButtonDisabled = false; return false;
			}
		}
		// VerifyOtp itself resets the button or cancels the whole dialog, so nothing is reset
		// here.
		if (!await VerifyOtp())
		{
			return false;
		}

		try
		{
			// Status is sent as Submitted whatever the hidden Status select holds; NominationDate
			// and ExpiryDateTime both get the end date converted to UTC, and Source is fixed to
			// "Portal". Voluntary volume and price are sent as they stand in the model, even while
			// the voluntary checkbox is off.
			var contractNominationItemDto = await OrgService.Api.ContractNomination.CreateAsync(new ContractNominationCreateDto() 
			{ 
				NominationVolume = selectedPPOrderDetails.Volume , 
				NominationPrice = selectedPPOrderDetails.Price, 
				VolumePercentage = selectedPPOrderDetails.VolumePercentage ,
				VoluntaryVolume = selectedPPOrderDetails.VoluntaryVolume, VoluntaryPrice = selectedPPOrderDetails.VoluntaryPrice,
				ProductType = _contractDataDto.PurchaseContractProductType,
				IsVoluntaryPurchaseRequired = ShouldRequireVoluntaryPurchase,
				NominationStatusId = NominationStatusEnum.Submitted,
				PurchaseContractPeriodId = PurchaseContractPeriodId,
				Source = "Portal",
				NominationDate = ToUtc(_endDate),
				ExpiryDateTime = ToUtc(_endDate),
				RelatedNominationNumber = RelatedNominationNumber
			});
			Snackbar?.ShowSnackBarSuccess("Nomination has been submitted successfully", "mud-snackbar-location-top-center");
			// The created nomination becomes the dialog result, so the opener receives it.
			MudDialog.Close<ContractNominationDataDto>(contractNominationItemDto);
		}
		catch (Exception ex)
		{
			// A failed create keeps the dialog open with the entered values so the user can retry.
			Snackbar.ShowSnackBarError(ex.Message, "mud-snackbar-location-top-center");
		}
		isButtonDisabled = false;
		return true;
	}

	/// <summary>
	/// Sends an OTP by SMS to the user's mobile, then opens the VerifyOtp dialog with that number
	/// and OrgCode. Returns true only when the send reports success and the OTP dialog closes
	/// without being cancelled; the dialog's result data is not inspected.
	/// </summary>
	private async Task<bool> VerifyOtp()
	{
		var toMobileNumber = _user.Mobile;
		// A user without a mobile number cannot submit.
		if (string.IsNullOrEmpty(toMobileNumber))
		{
			Snackbar?.Add($"User does not have Mobile Number", Severity.Error);
			isButtonDisabled = false;
			return false;
		}

		// A trimmed ten-character number with no '+' becomes "+61" plus the trimmed text; numbers
		// of any other length, or with a '+', are sent unchanged and untrimmed.
		if (toMobileNumber.Trim().Length == 10 && !toMobileNumber.Contains("+")) toMobileNumber = "+61" + toMobileNumber.Trim();

		var success = await PortalService.Api.SendSMS(toMobileNumber, "", OrgCode);
		if (success)
		{
			var parameters = new DialogParameters<VerifyOtp>
			{
				{ x => x.toMobileNumber, toMobileNumber },
				{x=>x.OrgCode,OrgCode }
			};
			var options = new DialogOptions
			{
				CloseOnEscapeKey = true,
				Position = DialogPosition.Center,
				NoHeader = true
			};
			// The returned dialog reference is awaited for its Result, which completes when the
			// OTP dialog closes.
			var dialog = await Dialog?.ShowAsync<VerifyOtp>("Verify OTP", parameters, options);
			var result = await dialog.Result;
			if (result.Canceled)
			{
				// Cancelling verification cancels the nomination dialog too, so isButtonDisabled
				// is left as it is.
				MudDialog.Cancel();
				return false;
			}
		}
		else
		{
			Snackbar?.Add($"Unable to send the OTP try after sometime", Severity.Error);
			isButtonDisabled = false;
			return false;
		}
		return true;
	}

	private void Cancel() => MudDialog.Cancel();

	/// <summary>
	/// Validator for the EC volume percentage. A null value passes the first two checks because
	/// lifted comparisons with null are false. For EC types exactly one of volume and percentage
	/// must be set: both null gives "required", both set gives the either-or message. Example: 0
	/// fails as not greater than 0, 150 is invalid, and 50 with no volume passes.
	/// </summary>
	private string? ValidateEcVolumePercentage(int? value)
	{
		if (value == 0)
		{
			return $"Volume percentage should be greater than 0";
		}
		if (value < 0 || value > 100)
		{
			return $"Invalid volume percentage";
		}
		if (IsECProductType && value == null && selectedPPOrderDetails.Volume == null)
		{
			return $"Volume percentage is required";
		}
		if (IsECProductType && value != null && selectedPPOrderDetails.Volume != null)
		{
			return $"Enter volume or volume as a percentage";
		}
		return null;
	}

	/// <summary>
	/// Validator for the non-EC volume and the voluntary volume fields. A null volume passes every
	/// check because lifted comparisons with null are false; emptiness is left to the field's
	/// Required flag. For EC types only the greater-than-zero rule applies.
	/// </summary>
	private string? ValidateVolume(int? volume)
	{
		if (volume <= 0) { return $"Volume should be greater than 0"; }

		if (IsECProductType)
		{
			return null;
		}
		// If no period matches ProductPeriodCode, contractPeriod is null and the null-conditional
		// reads below yield null.
		var contractPeriod = _contractDataDto.PurchaseContractPeriods.FirstOrDefault(cp => cp.ProductPeriod.Code == ProductPeriodCode);
		// With 39 remaining, a request of 40 fails here.
		if (volume > RemainingVolume)
		{
			var selectedProduct = _contractDataDto.Products.First(x => x.ProductId == contractPeriod?.ProductPeriod.ProductId);
			return $"Available volume for {selectedProduct.ProductCode} is {contractPeriod?.Volume}. Please update the request volume to match the available volume. Thanks.";
		}
		// Comparing against a null maximum is false, so this check is skipped when no period
		// matched.
		if (volume > contractPeriod?.MaxVolumePerNomination)
		{
			return $"Maximum Volume allowed per Nomination is {contractPeriod.MaxVolumePerNomination}";
		}
		// With an increment of 5, 15 passes, while 12 leaves remainder 2 and fails. A null
		// increment makes the remainder null, which is not equal to 0, so the message is returned.
		if (volume % contractPeriod?.VolumeIncrement != 0)
		{
			return $"Volume you have entered is not in the increment as agreed in the contract.";
		}
		return null;
	}
	/// <summary>
	/// EC volume validator mirroring the percentage one, so both fields show the same either-or
	/// message; non-EC types always pass.
	/// </summary>
	private string? ValidateEcRequestedVolume(int? volume)
	{
		if (IsECProductType && volume == null && selectedPPOrderDetails.VolumePercentage == null)
		{
			return "Volume is required";
		}
		if (IsECProductType && volume != null && selectedPPOrderDetails.VolumePercentage != null)
		{
			return "Enter volume or volume as a percentage";
		}
		return null;
	}

	/// <summary>
	/// Shared by both price fields; the voluntary field maps null to 0, so an empty voluntary price
	/// fails with the greater-than-0 message.
	/// </summary>
	private static string? ValidatePrice(decimal price)
	{
		if (price <= 0) { return $"Price should be greater than 0"; }
		return null;
	}

	private double PurchaseVolume { get; set; }

	private double PurchasedVolumePercentage { get; set; }

	private double PendingVolume { get; set; }

	private double PendingVolumePercentage { get; set; }

	private double RemainingVolumePercentage { get; set; }

	private int RemainingVolume { get; set; }
	/// <summary>
	/// False until the contract loads; decides which field set renders, which validators apply and
	/// whether the voluntary section shows.
	/// </summary>
	public bool IsECProductType => _contractDataDto is not null && ProductTypeDtoHelper.IsECProductType(_contractDataDto.PurchaseContractProductType);
	/// <summary>
	/// Starts as an empty instance and is replaced during initialization; supplies the OTP mobile
	/// number and the Submitted By name.
	/// </summary>
	public BraroLio.Portal.Model.Interface.UserDataDto _user = new BraroLio.Portal.Model.Interface.UserDataDto();

	/// <summary>
	/// Each segment's width is its percentage, so a purchased share of 40 renders a 40% wide
	/// segment.
	/// </summary>
	private string _divStylePurchased { get => $"width:{PurchasedVolumePercentage}%;background-color:#0ac36aa6;"; }
	private string _divStylePending { get => $"width:{PendingVolumePercentage}%; background-color:#ffd41ea8;"; }
	private string _divStyleAvailable { get => $"width:{RemainingVolumePercentage}%;background-color:#ef121273;"; }
	/// <summary>
	/// Text for the summary list beside the bars; the unit text here is fixed to MW.
	/// </summary>
	private string _SummaryPurchased { get => $"Purchased: {PurchasedVolumePercentage}%  {PurchaseVolume} MW"; }
	private string _SummaryPending { get => $"Pending: {PendingVolumePercentage}%  {PendingVolume} MW"; }
	private string _SummaryAvailable { get => $"Available : {RemainingVolumePercentage}%  {RemainingVolume} MW"; }
	private string PeriodUnit = string.Empty;

	/// <summary>
	/// Replaced in OnInitializedAsync with market data for ProductPeriodCode; the price warning
	/// reads its last trade price.
	/// </summary>
	private BraroLio.Portal.Model.Interface.ProgressivePurchasing.PpProductPeriodMarketDto _marketData = new();

	/// <summary>
	/// True when the current AEST time lies within the static window, both ends inclusive.
	/// </summary>
	private bool IsOnTradingTime => DateTime.UtcNow.ConvertUtcToAest() >= _tradingStartTime && DateTime.UtcNow.ConvertUtcToAest() <= _tradingEndTime;

	/// <summary>
	/// Shows the confirmation with the warning text rendered as raw markup, so the HTML breaks
	/// between messages take effect. Returns the bool the dialog hands back as data; null data
	/// counts as declined.
	/// </summary>
	private async Task<bool> ShowWarningDialog(string warningMessage)
	{
		var dialogParameters = new DialogParameters { { "ContentMarkup", (MarkupString)warningMessage }, { "ButtonText", "Ok" }, { "Color", Color.Primary } };
		var options = new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.ExtraSmall };
		var confirmationDialog = await Dialog.ShowAsync<AlsalioDialog>("Confirmation", dialogParameters, options);
		var result = await confirmationDialog.Result;

		if (result.Data is null)
		{
			return false;
		}

		return (bool)result.Data;
	}

	/// <summary>
	/// Collects the price and time warnings, orders them by their order number (price 1, time 2)
	/// and joins the messages with two HTML line breaks. An empty result tells Submit that no
	/// confirmation is needed. Example: a price of 80 against a last price of 100, outside the
	/// window, yields the price message, two breaks, then the time message.
	/// </summary>
	private string GetWarningMessage()
	{
		List<WarningMessage> warningList = [];

		AddPriceWarningMessage(warningList);

		AddTimeWarningMessage(warningList);

		return string.Join("<br><br>", warningList.OrderBy(x => x.Order).Select(x => x.Message));

		void AddTimeWarningMessage(List<WarningMessage> warningMessages)
		{
			if (!IsOnTradingTime)
			{
				// Read in AEST to match the zone IsOnTradingTime uses.
				var time = DateTime.UtcNow.ConvertUtcToAest();
				var messageToShow = string.Empty;
				// Hours 11 through 15 inclusive pick the first message, so 15:59 still does; 16:00
				// or 09:00 pick the second.
				if (time.Hour >= 11 && time.Hour <= 15)
				{
					messageToShow = OutsideTradingHoursFrom11amTo3pmMessage;
				}
				else
				{
					messageToShow = OutsideTradingHoursAfter3pmMessage;
				}

				// Order 2 places the time warning after the price warning.
				warningMessages.Add(new (2,messageToShow));
			}
		}

		void AddPriceWarningMessage(List<WarningMessage> warningList)
		{
			var priceWarningMessage = string.Empty;
			// A zero last trade price (no trade yet) skips the check, which also avoids dividing by zero.
			if (_marketData.CurrentPrice.LastPrice != 0)
			{
				// Price as a percentage of the last trade price. A price of 95 against a last price of
				// 100 gives 95 and no warning. A price of 80 gives 80 and a warning. The band is 90 to
				// 110 inclusive.
				var priceOfCurrentPriceInPercentage = (selectedPPOrderDetails.Price * 100) / _marketData.CurrentPrice.LastPrice;
				if (priceOfCurrentPriceInPercentage < 90 || priceOfCurrentPriceInPercentage > 110)
				{
					priceWarningMessage = "Price you have entered is 10% above or below market price";
					// Clears the busy flag while the warnings are still being collected, before
					// the confirmation dialog opens.
					isButtonDisabled=false;
					warningList.Add(new(1, priceWarningMessage));
				}
			}
		}
	}

	/// <summary>
	/// Converts the AEST end date to UTC for the API; a null date falls back to the current UTC
	/// time.
	/// </summary>
	internal static DateTime ToUtc(DateTime? endDate)
	{
		if (!endDate.HasValue)
		{
			return DateTime.UtcNow;
		}
		return endDate.Value.ConvertAestToUtc();
	}

	/// <summary>
	/// Builds the dialog through RenderTreeBuilder: a loading view while Disabled, otherwise the
	/// summary, the form and the action buttons. Sequence numbers must keep increasing in source
	/// order within each fragment, because the diff matches frames between renders by them.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudDialog>(0);
		builder.AddComponentParameter(1, "Style", "min-width:800px; min-height: 480px;");
		builder.AddAttribute(2, "DialogContent", (RenderFragment)(content =>
		{
			// The early return keeps the form, which reads _contractDataDto.PpGroupName and
			// _user.Name, from rendering before they load.
			if (Disabled)
			{
				content.OpenComponent<MudPaper>(3);
				content.AddComponentParameter(4, "Elevation", 0);
				content.AddComponentParameter(5, "Style", "margin-left: 41%;margin-top: 22%;");
				content.AddAttribute(6, "ChildContent", (RenderFragment)(loadingPaper =>
				{
					loadingPaper.OpenComponent<MudGrid>(7);
					loadingPaper.AddComponentParameter(8, "Spacing", 3);
					loadingPaper.AddComponentParameter(9, "Class", "gap-0");
					loadingPaper.AddAttribute(10, "ChildContent", (RenderFragment)(loadingGrid =>
					{
						loadingGrid.OpenComponent<MudItem>(11);
						loadingGrid.AddComponentParameter(12, "xs", 12);
						loadingGrid.AddComponentParameter(13, "class", "text-center");
						loadingGrid.AddAttribute(14, "ChildContent", (RenderFragment)(loadingItem =>
						{
							loadingItem.OpenComponent<MudProgressCircular>(15);
							loadingItem.AddComponentParameter(16, "Indeterminate", true);
							loadingItem.AddComponentParameter(17, "Size", Size.Large);
							loadingItem.CloseComponent();
							loadingItem.OpenComponent<MudText>(19);
							loadingItem.AddComponentParameter(20, "Typo", Typo.button);
							loadingItem.AddAttribute(21, "ChildContent", (RenderFragment)(loadingText => loadingText.AddContent(22, "Loading...")));
							loadingItem.CloseComponent();
						}));
						loadingGrid.CloseComponent();
					}));
					loadingPaper.CloseComponent();
				}));
				content.CloseComponent();
				return;
			}

			content.OpenComponent<MudPaper>(23);
			content.AddComponentParameter(24, "Elevation", 0);
			content.AddComponentParameter(25, "Style", "margin:18px 0");
			content.AddAttribute(26, "ChildContent", (RenderFragment)(paper =>
			{
				paper.OpenComponent<MudGrid>(27);
				paper.AddComponentParameter(28, "Spacing", 3);
				paper.AddComponentParameter(29, "Class", "gap-0");
				paper.AddComponentParameter(30, "Style", "padding-left: 14px;");
				paper.AddAttribute(31, "ChildContent", (RenderFragment)(mainGrid =>
				{
					mainGrid.OpenComponent<MudPaper>(32);
					mainGrid.AddComponentParameter(33, "Elevation", 0);
					mainGrid.AddAttribute(34, "ChildContent", (RenderFragment)(summary =>
					{
						summary.OpenElement(35, "div");
						summary.AddAttribute(36, "style", "display: flex; align-items: center");
						summary.OpenComponent<AlsalioText>(37);
						summary.AddComponentParameter(38, "Class", "buy-selector-dialog-content");
						summary.AddComponentParameter(39, "Typo", Typo.h6);
						summary.AddComponentParameter(40, "FontWeight", TextFontWeight.Bold);
						summary.AddAttribute(41, "ChildContent", (RenderFragment)(title => title.AddContent(42, "New Progressive Purchase Nomination")));
						summary.CloseComponent();
						summary.CloseElement();

						summary.OpenComponent<MudDivider>(44);
						summary.AddComponentParameter(45, "Vertical", false);
						summary.AddComponentParameter(46, "Class", "mb-4");
						summary.CloseComponent();

						summary.OpenComponent<MudItem>(48);
						summary.AddComponentParameter(49, "sm", 12);
						summary.AddComponentParameter(50, "md", 6);
						summary.AddComponentParameter(51, "lg", 8);
						summary.AddComponentParameter(52, "xl", 9);
						summary.AddComponentParameter(53, "Style", "text-align: justify;max-width:100%");
						summary.AddAttribute(54, "ChildContent", (RenderFragment)(bars =>
						{
							// A segment renders only when its percentage is positive, so an empty
							// share leaves no box.
							bars.OpenElement(55, "div");
							if (PurchasedVolumePercentage > 0)
							{
								bars.OpenElement(56, "div");
								bars.AddAttribute(57, "class", "vertical-bar");
								bars.AddAttribute(58, "style", _divStylePurchased);
								bars.AddContent(59, PurchasedVolumePercentage);
								bars.AddMarkupContent(60, "%");
								bars.CloseElement();
							}
							if (PendingVolumePercentage > 0)
							{
								bars.OpenElement(61, "div");
								bars.AddAttribute(62, "class", "vertical-bar");
								bars.AddAttribute(63, "style", _divStylePending);
								bars.AddContent(64, PendingVolumePercentage);
								bars.AddMarkupContent(65, "%");
								bars.CloseElement();
							}
							if (RemainingVolumePercentage > 0)
							{
								bars.OpenElement(66, "div");
								bars.AddAttribute(67, "class", "vertical-bar");
								bars.AddAttribute(68, "style", _divStyleAvailable);
								bars.AddContent(69, RemainingVolumePercentage);
								bars.AddMarkupContent(70, "%");
								bars.CloseElement();
							}
							bars.CloseElement();
						}));
						summary.CloseComponent();

						summary.OpenComponent<MudItem>(72);
						summary.AddComponentParameter(73, "sm", 12);
						summary.AddComponentParameter(74, "md", 6);
						summary.AddComponentParameter(75, "Class", "mt-4");
						summary.AddAttribute(76, "ChildContent", (RenderFragment)(list =>
						{
							list.OpenElement(77, "ul");
							list.AddAttribute(78, "style", "font-size:large");
							list.OpenElement(79, "li");
							list.AddContent(80, _SummaryPurchased);
							list.CloseElement();
							list.OpenElement(82, "li");
							list.AddContent(83, _SummaryPending);
							list.CloseElement();
							list.OpenElement(85, "li");
							list.AddContent(86, _SummaryAvailable);
							list.CloseElement();
							list.CloseElement();
						}));
						summary.CloseComponent();

						summary.OpenComponent<MudGrid>(88);
						summary.AddComponentParameter(89, "Class", "mt-4");
						summary.AddAttribute(90, "ChildContent", (RenderFragment)(details =>
						{
							details.OpenComponent<MudItem>(91);
							details.AddComponentParameter(92, "xs", 5);
							details.AddAttribute(93, "ChildContent", (RenderFragment)(field =>
							{
								// These fields are read-only, yet their ValueChanged callbacks
								// would write a changed value back into the parameter, contract or
								// user.
								field.OpenComponent<MudTextField<string>>(94);
								field.AddComponentParameter(95, "Label", "PP Nomination Number");
								field.AddComponentParameter(96, "Variant", Variant.Outlined);
								field.AddComponentParameter(97, "ReadOnly", true);
								field.AddComponentParameter(98, "MaxLength", 50);
								field.AddComponentParameter(99, "Margin", Margin.Dense);
								field.AddComponentParameter(100, "Value", RelatedNominationNumber);
								field.AddComponentParameter(101, "ValueChanged", EventCallback.Factory.Create<string>(this, value => RelatedNominationNumber = value));
								field.CloseComponent();
							}));
							details.CloseComponent();

							details.OpenComponent<MudItem>(103);
							details.AddComponentParameter(104, "xs", 5);
							details.AddAttribute(105, "ChildContent", (RenderFragment)(field =>
							{
								field.OpenComponent<MudTextField<string>>(106);
								field.AddComponentParameter(107, "Label", "Progressive Purchase Group Name");
								field.AddComponentParameter(108, "Variant", Variant.Outlined);
								field.AddComponentParameter(109, "ReadOnly", true);
								field.AddComponentParameter(110, "MaxLength", 50);
								field.AddComponentParameter(111, "Margin", Margin.Dense);
								field.AddComponentParameter(112, "Value", _contractDataDto.PpGroupName);
								field.AddComponentParameter(113, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _contractDataDto.PpGroupName = value));
								field.CloseComponent();
							}));
							details.CloseComponent();

							details.OpenComponent<MudItem>(115);
							details.AddComponentParameter(116, "xs", 5);
							details.AddAttribute(117, "ChildContent", (RenderFragment)(field =>
							{
								field.OpenComponent<MudTextField<string>>(118);
								field.AddComponentParameter(119, "Label", "Submitted By");
								field.AddComponentParameter(120, "Variant", Variant.Outlined);
								field.AddComponentParameter(121, "ReadOnly", true);
								field.AddComponentParameter(122, "MaxLength", 50);
								field.AddComponentParameter(123, "Margin", Margin.Dense);
								field.AddComponentParameter(124, "Value", _user.Name);
								field.AddComponentParameter(125, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _user.Name = value));
								field.CloseComponent();
							}));
							details.CloseComponent();

							details.OpenComponent<MudItem>(127);
							details.AddComponentParameter(128, "xs", 5);
							details.AddAttribute(129, "ChildContent", (RenderFragment)(field =>
							{
								field.OpenComponent<MudTextField<string>>(130);
								field.AddComponentParameter(131, "Label", "Progressive Purchase Tranch");
								field.AddComponentParameter(132, "Variant", Variant.Outlined);
								field.AddComponentParameter(133, "ReadOnly", true);
								field.AddComponentParameter(134, "MaxLength", 50);
								field.AddComponentParameter(135, "Margin", Margin.Dense);
								field.AddComponentParameter(136, "Value", ProductPeriodCode);
								field.AddComponentParameter(137, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ProductPeriodCode = value));
								field.CloseComponent();
							}));
							details.CloseComponent();

							details.OpenComponent<MudItem>(139);
							details.AddComponentParameter(140, "xs", 5);
							// Hidden with display:none; its value starts as Draft, and Submit does
							// not read it.
							details.AddComponentParameter(141, "Style", "display:none;");
							details.AddAttribute(142, "ChildContent", (RenderFragment)(field =>
							{
								field.OpenComponent<MudSelect<NominationStatusEnum>>(143);
								field.AddComponentParameter(144, "Label", "Status");
								field.AddComponentParameter(145, "ShrinkLabel", true);
								field.AddComponentParameter(146, "Variant", Variant.Outlined);
								field.AddComponentParameter(147, "Margin", Margin.Dense);
								field.AddComponentParameter(148, "Value", selectedPPOrderDetails.Status);
								field.AddComponentParameter(149, "ValueChanged", EventCallback.Factory.Create<NominationStatusEnum>(this, value => selectedPPOrderDetails.Status = value));
								field.AddAttribute(150, "ChildContent", (RenderFragment)(options =>
								{
									// One option per enum value, labelled with the value itself.
									foreach (NominationStatusEnum status in Enum.GetValues(typeof(NominationStatusEnum)))
									{
										options.OpenComponent<MudSelectItem<NominationStatusEnum>>(151);
										options.AddComponentParameter(152, "Value", status);
										options.AddAttribute(153, "ChildContent", (RenderFragment)(option => option.AddContent(154, status)));
										options.CloseComponent();
									}
								}));
								field.CloseComponent();
							}));
							details.CloseComponent();
						}));
						summary.CloseComponent();
					}));
					mainGrid.CloseComponent();

					mainGrid.OpenElement(156, "div");
					mainGrid.AddAttribute(157, "class", "buy-selector-dialog-content");
					mainGrid.OpenComponent<MudForm>(158);
					// The bound model is the same instance Submit reads, so field edits reach the
					// create request directly.
					mainGrid.AddComponentParameter(159, "Model", selectedPPOrderDetails);
					mainGrid.AddComponentParameter(160, "Disabled", Disabled);
					mainGrid.AddAttribute(161, "ChildContent", (RenderFragment)(form =>
					{
						form.OpenComponent<MudGrid>(162);
						form.AddAttribute(163, "ChildContent", (RenderFragment)(header =>
						{
							header.OpenComponent<MudItem>(164);
							header.AddComponentParameter(165, "xs", 12);
							header.AddComponentParameter(166, "sm", 6);
							header.AddComponentParameter(167, "md", 3);
							header.AddComponentParameter(168, "Class", "mt-2");
							header.AddAttribute(169, "ChildContent", (RenderFragment)(heading => heading.AddMarkupContent(170, "<h4>Order 1</h4>")));
							header.CloseComponent();
						}));
						form.CloseComponent();

						form.OpenComponent<MudGrid>(172);
						form.AddComponentParameter(173, "Spacing", 3);
						form.AddComponentParameter(174, "Class", "gap-0");
						form.AddAttribute(175, "ChildContent", (RenderFragment)(fields =>
						{
							// Non-EC shows a required volume with contract checks, price, end date
							// and, for new nominations, Good For Day. EC shows volume and
							// percentage, one of which the validators require, plus price.
							if (!IsECProductType)
							{
								fields.OpenComponent<MudItem>(176);
								fields.AddComponentParameter(177, "xs", 5);
								fields.AddAttribute(178, "ChildContent", (RenderFragment)(field =>
								{
									field.OpenComponent<MudNumericField<int?>>(179);
									field.AddComponentParameter(180, "Label", "Volume(MW)");
									field.AddComponentParameter(181, "HideSpinButtons", true);
									field.AddComponentParameter(182, "Variant", Variant.Outlined);
									field.AddComponentParameter(183, "Format", "F0");
									field.AddComponentParameter(184, "Min", 0);
									field.AddComponentParameter(185, "Margin", Margin.Dense);
									field.AddComponentParameter(186, "Required", true);
									field.AddComponentParameter(187, "RequiredError", "Volume is Required");
									field.AddComponentParameter(188, "Validation", new Func<int?, string?>(ValidateVolume));
									field.AddComponentParameter(189, "Value", selectedPPOrderDetails.Volume);
									field.AddComponentParameter(190, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => selectedPPOrderDetails.Volume = value));
									field.CloseComponent();
								}));
								fields.CloseComponent();

								fields.OpenComponent<MudItem>(191);
								fields.AddComponentParameter(192, "xs", 5);
								fields.AddAttribute(193, "ChildContent", (RenderFragment)(field =>
								{
									field.OpenComponent<MudNumericField<decimal>>(194);
									field.AddComponentParameter(195, "Label", "Price($/MWh)");
									field.AddComponentParameter(196, "HideSpinButtons", true);
									field.AddComponentParameter(197, "Variant", Variant.Outlined);
									field.AddComponentParameter(198, "Format", "F2");
									field.AddComponentParameter(199, "Min", 0m);
									field.AddComponentParameter(200, "Margin", Margin.Dense);
									field.AddComponentParameter(201, "Required", true);
									field.AddComponentParameter(202, "RequiredError", "Price is required");
									field.AddComponentParameter(203, "Validation", new Func<decimal, string?>(ValidatePrice));
									field.AddComponentParameter(204, "Value", selectedPPOrderDetails.Price);
									field.AddComponentParameter(205, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => selectedPPOrderDetails.Price = value));
									field.CloseComponent();
								}));
								fields.CloseComponent();

								fields.OpenComponent<MudItem>(206);
								fields.AddComponentParameter(207, "xs", 12);
								fields.AddComponentParameter(208, "sm", 6);
								fields.AddComponentParameter(209, "md", 3);
								fields.AddComponentParameter(210, "Class", "mt-2");
								fields.AddAttribute(211, "ChildContent", (RenderFragment)(field =>
								{
									field.OpenComponent<MudDatePicker>(212);
									field.AddComponentParameter(213, "Label", "End Date");
									field.AddComponentParameter(214, "Variant", Variant.Outlined);
									field.AddComponentParameter(215, "Margin", Margin.Dense);
									// Disabled while Good For Day is on, so the end date cannot be
									// edited then.
									field.AddComponentParameter(216, "Disabled", IsGoodDate);
									field.AddComponentParameter(217, "MinDate", DateTime.Today);
									field.AddComponentParameter(218, "Required", true);
									field.AddComponentParameter(219, "MaxDate", DateTime.MaxValue);
									field.AddComponentParameter(220, "Date", _endDate);
									field.AddComponentParameter(221, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _endDate = value));
									field.CloseComponent();
								}));
								fields.CloseComponent();

								// Offered only when there is no related nomination, so a prefilled
								// expiry keeps the picker disabled.
								if (string.IsNullOrEmpty(RelatedNominationNumber))
								{
									fields.OpenComponent<MudItem>(222);
									fields.AddComponentParameter(223, "xs", 12);
									fields.AddComponentParameter(224, "sm", 6);
									fields.AddComponentParameter(225, "md", 3);
									fields.AddComponentParameter(226, "Class", "mt-2");
									fields.AddAttribute(227, "ChildContent", (RenderFragment)(field =>
									{
										field.OpenComponent<MudCheckBox<bool>>(228);
										field.AddComponentParameter(229, "Value", IsGoodDate);
										field.AddComponentParameter(230, "Label", "Good For Day");
										field.AddComponentParameter(231, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => OnSelectedChanged(value)));
										field.CloseComponent();
									}));
									fields.CloseComponent();
								}
							}
							else
							{
								fields.OpenComponent<MudItem>(232);
								fields.AddComponentParameter(233, "xs", 4);
								fields.AddAttribute(234, "ChildContent", (RenderFragment)(field =>
								{
									field.OpenComponent<MudNumericField<int?>>(235);
									field.AddComponentParameter(236, "Label", "Volume(MW)");
									field.AddComponentParameter(237, "HideSpinButtons", true);
									field.AddComponentParameter(238, "Variant", Variant.Outlined);
									field.AddComponentParameter(239, "Format", "F0");
									field.AddComponentParameter(240, "Min", 0);
									field.AddComponentParameter(241, "Margin", Margin.Dense);
									// No Required flag here; the either-or rule lives in
									// ValidateEcRequestedVolume and ValidateEcVolumePercentage.
									field.AddComponentParameter(242, "Validation", new Func<int?, string?>(ValidateEcRequestedVolume));
									field.AddComponentParameter(243, "Value", selectedPPOrderDetails.Volume);
									field.AddComponentParameter(244, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => selectedPPOrderDetails.Volume = value));
									field.CloseComponent();
								}));
								fields.CloseComponent();

								fields.OpenComponent<MudItem>(245);
								fields.AddComponentParameter(246, "xs", 4);
								fields.AddAttribute(247, "ChildContent", (RenderFragment)(field =>
								{
									field.OpenComponent<MudNumericField<int?>>(248);
									field.AddComponentParameter(249, "Label", "Volume Percentage");
									field.AddComponentParameter(250, "HideSpinButtons", true);
									field.AddComponentParameter(251, "Variant", Variant.Outlined);
									field.AddComponentParameter(252, "Margin", Margin.Dense);
									field.AddComponentParameter(253, "Min", 0);
									field.AddComponentParameter(254, "Max", 100);
									field.AddComponentParameter(255, "Validation", new Func<int?, string?>(ValidateEcVolumePercentage));
									field.AddComponentParameter(256, "Value", selectedPPOrderDetails.VolumePercentage);
									field.AddComponentParameter(257, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => selectedPPOrderDetails.VolumePercentage = value));
									field.CloseComponent();
								}));
								fields.CloseComponent();

								fields.OpenComponent<MudItem>(258);
								fields.AddComponentParameter(259, "xs", 4);
								fields.AddAttribute(260, "ChildContent", (RenderFragment)(field =>
								{
									field.OpenComponent<MudNumericField<decimal>>(261);
									field.AddComponentParameter(262, "Label", "Price($/MWh)");
									field.AddComponentParameter(263, "HideSpinButtons", true);
									field.AddComponentParameter(264, "Variant", Variant.Outlined);
									field.AddComponentParameter(265, "Min", 0m);
									field.AddComponentParameter(266, "Margin", Margin.Dense);
									field.AddComponentParameter(267, "Format", "F2");
									field.AddComponentParameter(268, "Required", true);
									field.AddComponentParameter(269, "RequiredError", "Volume is Required");
									field.AddComponentParameter(270, "Validation", new Func<decimal, string?>(ValidatePrice));
									field.AddComponentParameter(271, "Value", selectedPPOrderDetails.Price);
									field.AddComponentParameter(272, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => selectedPPOrderDetails.Price = value));
									field.CloseComponent();
								}));
								fields.CloseComponent();
							}
						}));
						form.CloseComponent();

						// Only EC types get the voluntary section; its checkbox decides whether
						// the volume and price fields below render.
						if (IsECProductType)
						{
							form.OpenComponent<MudGrid>(273);
							form.AddAttribute(274, "ChildContent", (RenderFragment)(voluntaryGrid =>
							{
								voluntaryGrid.OpenComponent<MudItem>(275);
								voluntaryGrid.AddComponentParameter(276, "xs", 12);
								voluntaryGrid.AddComponentParameter(277, "sm", 12);
								voluntaryGrid.AddComponentParameter(278, "md", 12);
								voluntaryGrid.AddComponentParameter(279, "Class", "mt-2");
								voluntaryGrid.AddAttribute(280, "ChildContent", (RenderFragment)(field =>
								{
									field.OpenComponent<MudCheckBox<bool>>(281);
									field.AddComponentParameter(282, "Value", ShouldRequireVoluntaryPurchase);
									field.AddComponentParameter(283, "Label", "Voluntary purchase required");
									field.AddComponentParameter(284, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => OnSelectedVoluntaryRequireChanged(value)));
									field.CloseComponent();
								}));
								voluntaryGrid.CloseComponent();
							}));
							form.CloseComponent();

							if (ShouldRequireVoluntaryPurchase)
							{
								form.OpenComponent<MudGrid>(285);
								form.AddAttribute(286, "ChildContent", (RenderFragment)(voluntaryFields =>
								{
									voluntaryFields.OpenComponent<MudItem>(287);
									voluntaryFields.AddComponentParameter(288, "xs", 5);
									voluntaryFields.AddAttribute(289, "ChildContent", (RenderFragment)(field =>
									{
										field.OpenComponent<MudNumericField<int?>>(290);
										field.AddComponentParameter(291, "Label", "Voluntary Volume(MW)");
										field.AddComponentParameter(292, "HideSpinButtons", true);
										field.AddComponentParameter(293, "Variant", Variant.Outlined);
										field.AddComponentParameter(294, "Format", "F0");
										field.AddComponentParameter(295, "Min", 0);
										field.AddComponentParameter(296, "Margin", Margin.Dense);
										field.AddComponentParameter(297, "Required", true);
										field.AddComponentParameter(298, "RequiredError", "Volume voluntary is required");
										// ValidateVolume returns right after its greater-than-zero
										// check for EC types, and this field only renders for
										// them, so voluntary volume is only checked for being
										// positive.
										field.AddComponentParameter(299, "Validation", new Func<int?, string?>(ValidateVolume));
										field.AddComponentParameter(300, "Value", selectedPPOrderDetails.VoluntaryVolume);
										field.AddComponentParameter(301, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => selectedPPOrderDetails.VoluntaryVolume = value));
										field.CloseComponent();
									}));
									voluntaryFields.CloseComponent();

									voluntaryFields.OpenComponent<MudItem>(303);
									voluntaryFields.AddComponentParameter(304, "xs", 5);
									voluntaryFields.AddAttribute(305, "ChildContent", (RenderFragment)(field =>
									{
										field.OpenComponent<MudNumericField<decimal?>>(306);
										field.AddComponentParameter(307, "Label", "Voluntary Price($/MWh)");
										field.AddComponentParameter(308, "HideSpinButtons", true);
										field.AddComponentParameter(309, "Variant", Variant.Outlined);
										field.AddComponentParameter(310, "Format", "F2");
										field.AddComponentParameter(311, "Min", 0m);
										field.AddComponentParameter(312, "Margin", Margin.Dense);
										field.AddComponentParameter(313, "Required", true);
										field.AddComponentParameter(314, "RequiredError", "Voluntary price is required");
										field.AddComponentParameter(315, "Validation", new Func<decimal?, string?>(price => ValidatePrice(price ?? 0)));
										field.AddComponentParameter(316, "Value", selectedPPOrderDetails.VoluntaryPrice);
										field.AddComponentParameter(317, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => selectedPPOrderDetails.VoluntaryPrice = value));
										field.CloseComponent();
									}));
									voluntaryFields.CloseComponent();
								}));
								form.CloseComponent();
							}
						}
					}));
					// Assigns _form on each render so Submit can call Validate; in a render tree
					// the capture has to come after the component's attributes.
					mainGrid.AddComponentReferenceCapture(318, value => _form = (MudForm)value);
					mainGrid.CloseComponent();
					mainGrid.CloseElement();
				}));
				paper.CloseComponent();
			}));
			content.CloseComponent();
		}));
		// Buttons render only after loading; while isButtonDisabled is set, Submit is swapped for
		// a disabled button with no click handler.
		builder.AddAttribute(319, "DialogActions", (RenderFragment)(actions =>
		{
			if (!Disabled)
			{
				actions.OpenComponent<MudButton>(320);
				actions.AddComponentParameter(321, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Cancel)));
				actions.AddComponentParameter(322, "Variant", Variant.Filled);
				actions.AddComponentParameter(323, "Color", Color.Transparent);
				actions.AddAttribute(324, "ChildContent", (RenderFragment)(label => label.AddContent(325, "Cancel")));
				actions.CloseComponent();
				if (isButtonDisabled)
				{
					actions.OpenComponent<MudButton>(326);
					actions.AddComponentParameter(327, "Disabled", true);
					actions.AddComponentParameter(328, "Variant", Variant.Filled);
					actions.AddComponentParameter(329, "Color", Color.Primary);
					actions.AddAttribute(330, "ChildContent", (RenderFragment)(label => label.AddContent(331, "Loading..")));
					actions.CloseComponent();
					return;
				}
				actions.OpenComponent<MudButton>(332);
				// The Func<Task> wrapper discards Submit's bool; the event callback only awaits
				// its completion.
				actions.AddComponentParameter(333, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
				actions.AddComponentParameter(334, "Variant", Variant.Filled);
				actions.AddComponentParameter(335, "Color", Color.Primary);
				actions.AddAttribute(336, "ChildContent", (RenderFragment)(label => label.AddContent(337, "Submit")));
				actions.CloseComponent();
			}
		}));
		builder.CloseComponent();
		// Styles for the padding class and the summary bar class used above, emitted after the
		// dialog component.
		builder.AddMarkupContent(339, "<style>\r\n\t.buy-selector-dialog-content {\r\n\t\tpadding: 10px 0;\r\n\t}\r\n\r\n\t.vertical-bar {\r\n\t\tborder: solid 1px black;\r\n\t\tdisplay: inline-block;\r\n\t\tbox-sizing: border-box;\r\n\t\tpadding: 12px;\r\n\t\ttext-align: center;\r\n\t\tfont-size: large\r\n\t}\r\n</style>");
	}

	/// <summary>
	/// Form model for one nomination. Volume and VolumePercentage are nullable so the EC either-or
	/// rule can tell empty from zero. Price defaults to 0, which ValidatePrice rejects until a
	/// positive value is entered.
	/// </summary>
	public class SelectedPPOrderDetails
	{
		public int? Volume { get; set; }
		public int? VolumePercentage { get; set; }
		public decimal Price { get; set; }
		public int? VoluntaryVolume { get; set; }
		public decimal? VoluntaryPrice { get; set; }
		public NominationStatusEnum Status { get; set; } = NominationStatusEnum.Draft;
	}
}
