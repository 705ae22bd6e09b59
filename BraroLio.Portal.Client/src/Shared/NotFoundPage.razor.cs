/*
 * Serves the /NotFound route as a full-screen error page with a fixed "Page not found" message,
 * building its render tree in code rather than from markup.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.Extensions;
 
namespace BraroLio.Portal.Client.Shared;

[Authorize]
[Route("/NotFound")]
public partial class NotFoundPage : ComponentBase
{
	
	[Inject] public NavigationManager NavigationManager { get; set; } = null!;
	void GoToHome()
	{
		NavigationManager.NavigateHome();
	}
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		// Sequence numbers 0 to 2 identify each frame for render diffing and must stay constant
		// between renders.
		__builder.OpenComponent<AlsalioErrorPage>(0);
		__builder.AddAttribute(1, "ErrorMessage", "Page not found");
		__builder.AddAttribute(2, "FullScreen", true);
		__builder.CloseComponent();
	}
}
