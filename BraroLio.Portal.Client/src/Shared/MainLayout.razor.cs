/*
 * Authorized main layout that sets up the theme, drawer and app bar from the client configuration
 * and the cascaded org service. On initialization it reads the configuration from the portal
 * service, applies its theme and decides whether the drawer is shown from the user's active flag.
 * On each later parameter update it awaits the org service again and copies the user's picture,
 * name, orgs, customers and active state into the app bar.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;
using BraroLio.Portal.Client.Theme;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Shared;

[Authorize]
public partial class MainLayout
{

	[Inject] AlsalioPortalService AlsalioPortalService { get; set; } = null!;

	private bool _drawerOpen = true;
	private ClientConfig _config = new();

	[CascadingParameter] private Task<AuthenticationState>? AuthenticationState { get; set; }

	[CascadingParameter]
	public required Task<OrgService> OrgServiceProvider { get; set; }

	/// <summary>
	/// Colour sequence handed to charts through the app state; it holds nine entries in a fixed
	/// order.
	/// </summary>
	readonly AppState _appState = new AppState()
	{
		ChartColorWay =
		[
			"rgba(0, 178, 185, 0.60)",
			"rgba(243, 112, 41, 0.60)",
			"rgba(0, 124, 183, 0.60)",
			"rgba(255, 212, 30, 0.60)",
			"rgba(16, 60, 84, 0.60)",
			"rgba(0, 124, 183, 0.60)",
			"#c1ee40ff",
			"#356478ff",
			"#ff5e00ff"

		]
	};

	protected void DrawersToggle()
	{
		_drawerOpen = !_drawerOpen;
	}

	protected override async Task OnInitializedAsync()
	{
		await base.OnInitializedAsync();
		
		
		_config           = AlsalioPortalService.Navigation().ClientConfig();
		// Theme is static, so this assignment changes the theme seen by every MainLayout instance.
		Theme = _config.Theme;
		_orgService = await OrgServiceProvider;

		if (_orgService != null)
		{
			// Missing user data hides the drawer, while a null org service leaves ShowDrawer at
			// its initial true.
			ShowDrawer = _orgService.UserDataDto?.IsActive ?? false;
		}
	}

	protected override async Task OnParametersSetAsync()
	{
		await base.OnParametersSetAsync();

		_orgService = await OrgServiceProvider;
		
		// Runs on every parameter update, so a newly cascaded user refreshes the app bar; when
		// user data is null, the earlier values stay.
		if (_orgService is { UserDataDto: not null })
		{
			ShowDrawer = _orgService.UserDataDto.IsActive;
			
			AppBarUserInfo.PictureUrl = _orgService.UserDataDto.PictureUrl;
			AppBarUserInfo.Name = _orgService.UserDataDto.Name;
			// A user with no Orgs list gets an empty list rather than null.
			AppBarUserInfo.AlternativeOrgs = _orgService.UserDataDto.Orgs?.Select(x => x.OrgCode).ToList() ?? [];
			AppBarUserInfo.CurrentOrg = _orgService.UserDataDto.OrgCode;
			AppBarUserInfo.IsActive = _orgService.UserDataDto.IsActive;
			AppBarUserInfo.Customers = _orgService.UserDataDto.Customers;
		}
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		await base.OnAfterRenderAsync(firstRender);
	}

	/// <summary>
	/// Starts with an empty name so the app bar has a non-null value before any user data is copied
	/// in.
	/// </summary>
	private AlsalioPortalAppBar.UserInfo AppBarUserInfo { get; set; } = new ()
	{
		Name = string.Empty
	};

	private OrgService? _orgService;
	public bool ShowDrawer = true;

	public static MudTheme Theme = new DefaultMudTheme();
}
