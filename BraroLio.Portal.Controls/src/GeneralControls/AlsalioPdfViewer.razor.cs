using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls
{
	/// <summary>
	/// Shows a PDF stream inside the iframe with id pdfIframe through the JS function
	/// displayPdfInIframe, or a Url as that iframe's source. Only one instance can work on a page,
	/// because the id is fixed.
	/// </summary>
	public class AlsalioPdfViewer : ComponentBase
	{
		private Stream _previousStream;
		private bool _loading = false;

		[Inject]
		private IJSRuntime JsRuntime { get; set; }

		[Parameter]
		public string Title { get; set; }

		[Parameter]
		public string Height { get; set; }

		[Parameter]
		public string Style { get; set; }

		[Parameter]
		public RenderFragment? RightIcon { get; set; }

		[Parameter]
		public string Url { get; set; }

		[Parameter]
		public Stream Stream { get; set; }

		[Parameter]
		public bool ShowToolBar { get; set; }

        [Parameter]
        public string ErrorMessage { get; set; } = string.Empty;
        protected async override Task OnParametersSetAsync()
		{
			// With no source and no error, the viewer shows a skeleton while the parent is still
			// loading. An error message turns the skeleton off so the error is shown.
			if (string.IsNullOrEmpty(Url) && Stream == null)
			{
				_loading = true;
				if (!string.IsNullOrEmpty(ErrorMessage)) { _loading = false; }
			}
			else
			{

				_loading = false;
			}
			await base.OnParametersSetAsync();
		}

		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			// The stream is sent to JS only when the reference changes. This matters because
			// the component renders on every parent render and a stream can only be read
			// once. It is sent after rendering, once the iframe is in the DOM.
			if (!_loading && string.IsNullOrEmpty(ErrorMessage) && Stream != null && Stream != _previousStream)
			{
				_previousStream = Stream; // Set the new stream as processed
				var fileStream = new DotNetStreamReference(Stream);
				await JsRuntime.InvokeVoidAsync("displayPdfInIframe", fileStream, ShowToolBar);

			}
			await base.OnAfterRenderAsync(firstRender);
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<AlsalioErrorMessage>(0);
			builder.AddComponentParameter(1, "Message", ErrorMessage);
			builder.AddComponentParameter(2, "Size", AlsalioErrorMessage.ErrorSize.Small);
			builder.AddComponentParameter(3, "Visible", !string.IsNullOrEmpty(ErrorMessage));
			builder.CloseComponent();

			// While an error is shown, neither the skeleton nor the iframe is rendered.
			if (string.IsNullOrEmpty(ErrorMessage))
			{
				builder.OpenElement(4, "div");
				builder.AddAttribute(5, "style", "height:100%; width:100%");
				if (_loading)
				{
					builder.OpenComponent<AlsalioSkeleton>(6);
					builder.AddComponentParameter(7, "Full", true);
					builder.CloseComponent();
				}
				else
				{
					if (Title != null)
					{
						builder.OpenElement(8, "div");
						builder.AddAttribute(9, "style", "display: flex; justify-content: space-between;");
						builder.OpenComponent<MudText>(10);
						builder.AddComponentParameter(11, "Color", Color.Primary);
						builder.AddComponentParameter(12, "Typo", Typo.h6);
						builder.AddComponentParameter(13, "Style", "font-weight: 700; font-size: 16px");
						builder.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, Title)));
						builder.CloseComponent();
						if (RightIcon != null)
						{
							builder.AddContent(16, RightIcon);
						}
						builder.CloseElement();
					}
					// Added as raw markup so the renderer leaves the iframe alone and does not
					// overwrite content loaded by JS.
					builder.AddMarkupContent(17, $"<div class=\"mt-2\" style=\"height:95%; width:100%;\"><iframe id=\"pdfIframe\"{(string.IsNullOrEmpty(Url) ? "" : $" src=\"{System.Net.WebUtility.HtmlEncode(Url)}\"")} style=\"height: 100%; width: 100%\" frameborder=\"0\"></iframe></div>");
				}
				builder.CloseElement();
			}
		}
	}
}
