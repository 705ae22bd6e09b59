/*
 * Authorized landing component that clears the notifier's logout-attempt flag each time it
 * initializes, then runs base initialization.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Client.Helpers;

namespace BraroLio.Portal.Client.Shared;

[Authorize]
public partial class LandingPage
{
	[Inject] protected AppNotifier AppNotifier { get; set; } = null!;
	protected override async Task OnInitializedAsync()
	{
		AppNotifier.LogOutTried = false;
		await base.OnInitializedAsync();
	}
}
