/*
 * Shows a dialog that collects a six-digit code and sends it, with the mobile number and
 * organisation code, through the portal service's API, closing with an OK result when the call
 * returns true. The render tree is built by hand: the dialog gets a content fragment and an
 * actions fragment. The content nests paper, grid and item around the OTP form, and the actions
 * hold the Cancel and Submit buttons. Submit sets a flag that disables its own button while the
 * call is pending and stores any error text for the form to show. It clears the flag when the call
 * finishes.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Http;
using MudBlazor;
using System.Threading.Tasks;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing
{
	[Authorize]
	public class VerifyOtp : ComponentBase
	{

		/// <summary>
		/// Cascaded by the MudBlazor dialog host, so both Cancel and Submit depend on the component
		/// being opened as a dialog.
		/// </summary>
		[CascadingParameter] MudDialogInstance MudDialog { get; set; }
		[Parameter] public string toMobileNumber { get; set; } = string.Empty;
		[Parameter] public string OrgCode { get; set; } = string.Empty;
		/// <summary>
		/// Kept in sync with the text field through Value and ValueChanged, so Submit reads
		/// whatever was last typed.
		/// </summary>
		string UserEnteredOTP { get; set; } = string.Empty;
		string ErrorMessage { get; set; } = string.Empty;
		[Inject] private BraroLio.Portal.Controls.General.AlsalioPortalService PortalService { get; set; }

		/// <summary>
		/// True while Submit's API call is pending; passed as Disabled to the Submit button to stop
		/// repeated sends.
		/// </summary>
		bool isOTPNotValidated { get; set; }

		void Cancel() => MudDialog.Cancel();
		bool verificationStatus { get; set; } = false;
		/// <summary>
		/// For example, "123456" passes the check and is sent, while "12345" or "12a456" sets the
		/// error and returns before any call. Either way the flag is reset so the button stays
		/// usable.
		/// </summary>
		async Task Submit()
		{

			await Task.Delay(0);
			isOTPNotValidated = true;
			int value;
			if (!string.IsNullOrEmpty(UserEnteredOTP) && UserEnteredOTP.Trim().Length == 6 && int.TryParse(UserEnteredOTP, out value))
			{
				// The boolean result decides below whether the dialog closes or shows the error.
				verificationStatus = await PortalService.Api.SendSMS(toMobileNumber, UserEnteredOTP, OrgCode);

			}
			else
			{
				ErrorMessage = "Invalid OTP";
				isOTPNotValidated = false;
				return;
			}
			// On true the dialog closes with DialogResult.Ok(true) for the caller awaiting it; on
			// false the same message as a format failure is shown.
			if (verificationStatus)
			{
				ErrorMessage = "";
				MudDialog.Close(DialogResult.Ok(true));

			}
			else
			{
				ErrorMessage = "Invalid OTP";

			}
			isOTPNotValidated = false;
		}

		/// <summary>
		/// Sequence numbers are literal and unique within each builder; nested fragments restart at
		/// 0 because each RenderFragment has its own frame range.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudDialog>(0);
			builder.AddComponentParameter(1, "Style", "min-width:450px; min-height: 250px;");
			builder.AddComponentParameter(2, "DialogContent", (RenderFragment)RenderDialogContent);
			builder.AddComponentParameter(3, "DialogActions", (RenderFragment)RenderDialogActions);
			builder.CloseComponent();
			// Defines the class used by the title and the input wrapper in the OTP form.
			builder.AddMarkupContent(4, "<style>\r\n\t.buy-selector-dialog-content {\r\n\t\tpadding: 10px 0;\r\n\t}\r\n</style>");
		}

		void RenderDialogContent(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudPaper>(0);
			builder.AddComponentParameter(1, "Elevation", 0);
			builder.AddComponentParameter(2, "Style", "margin:18px 0");
			builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(grid =>
			{
				grid.OpenComponent<MudGrid>(0);
				grid.AddComponentParameter(1, "Spacing", 3);
				grid.AddComponentParameter(2, "Class", "gap-0");
				grid.AddComponentParameter(3, "ChildContent", (RenderFragment)(item =>
				{
					item.OpenComponent<MudItem>(0);
					item.AddComponentParameter(1, "sm", 12);
					// Full width on small screens, half width from the md breakpoint up.
					item.AddComponentParameter(2, "md", 6);
					item.AddComponentParameter(3, "ChildContent", (RenderFragment)(paper =>
					{
						paper.OpenComponent<MudPaper>(0);
						paper.AddComponentParameter(1, "Elevation", 0);
						paper.AddComponentParameter(2, "ChildContent", (RenderFragment)RenderOtpForm);
						paper.CloseComponent();
					}));
					item.CloseComponent();
				}));
				grid.CloseComponent();
			}));
			builder.CloseComponent();
		}

		void RenderOtpForm(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "style", "display: flex; align-items: center");
			builder.OpenComponent<BraroLio.Portal.Controls.AlsalioText>(2);
			builder.AddComponentParameter(3, "Class", "buy-selector-dialog-content");
			builder.AddComponentParameter(4, "Typo", Typo.h6);
			builder.AddComponentParameter(5, "FontWeight", TextFontWeight.SemiBold);
			builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Verify OTP ")));
			builder.CloseComponent();
			builder.CloseElement();

			builder.OpenComponent<MudDivider>(7);
			builder.AddComponentParameter(8, "Vertical", false);
			builder.CloseComponent();

			builder.OpenElement(9, "div");
			builder.AddAttribute(10, "class", "buy-selector-dialog-content");
			builder.AddAttribute(11, "style", "padding-left: 2%");
			builder.OpenComponent<MudTextField<string>>(12);
			builder.AddComponentParameter(13, "Label", "Enter OTP");
			builder.AddComponentParameter(15, "Variant", Variant.Outlined);
			builder.AddComponentParameter(16, "Margin", Margin.Dense);
			builder.AddComponentParameter(17, "Value", UserEnteredOTP);
			// Assigning through an EventCallback bound to this component re-renders it after each
			// change.
			builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => UserEnteredOTP = value));
			builder.CloseComponent();
			// Rendered only when there is text, so clearing ErrorMessage on success removes the
			// message.
			if (!string.IsNullOrEmpty(ErrorMessage))
			{
				builder.OpenComponent<MudText>(19);
				builder.AddComponentParameter(20, "Color", Color.Error);
				builder.AddComponentParameter(21, "Typo", Typo.body2);
				builder.AddComponentParameter(22, "ChildContent", (RenderFragment)(error => error.AddContent(0, ErrorMessage)));
				builder.CloseComponent();
			}
			builder.CloseElement();
		}

		void RenderDialogActions(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudButton>(0);
			builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
			builder.AddComponentParameter(2, "Variant", Variant.Filled);
			builder.AddComponentParameter(3, "Color", Color.Transparent);
			builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Cancel")));
			builder.CloseComponent();

			builder.OpenComponent<MudButton>(5);
			builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
			// Reads the flag at render time, so the button updates only when the component
			// re-renders.
			builder.AddComponentParameter(7, "Disabled", isOTPNotValidated);
			builder.AddComponentParameter(8, "Variant", Variant.Filled);
			builder.AddComponentParameter(9, "Color", Color.Primary);
			builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Submit")));
			builder.CloseComponent();
		}

	}
}
