using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Helpers;

/// <summary>
/// Application-wide state shared by the pages and the layout (registered as a singleton): the
/// current organisation, the breadcrumb trail, the signed-in user's permission groups and whether
/// a sign-out was tried. <see cref="OnChange"/> tells listeners that something changed.
/// </summary>
public class AppNotifier(NavigationManager navigationManager)
{
    /// <summary>Raised after the breadcrumb or the permission groups change.</summary>
    public event Action? OnChange;

    /// <summary>The organisation code of the current address (/Org/{code}/...), empty outside one.</summary>
    public string CurrentOrgCode => navigationManager.OrgCode();

    public List<BreadcrumbItem> Breadcrumbs { get; private set; } = [];

    public bool BreadcrumbVisible { get; private set; } = true;

    /// <summary>Groups of the signed-in user, across the organisations loaded so far.</summary>
    public List<GroupItemDto> MyPermissionGroups { get; private set; } = [];

    /// <summary>Set once a sign-out was started; the landing page clears it.</summary>
    public bool LogOutTried { get; set; }

    public void UpdateBreadcrumb(List<BreadcrumbItem> items)
    {
        Breadcrumbs = items ?? [];
        BreadcrumbVisible = true;
        NotifyStateChanged();
    }

    public void SetBreadcrumbVisibility(bool visible)
    {
        BreadcrumbVisible = visible;
        NotifyStateChanged();
    }

    public void UpdateMyGroups(List<GroupItemDto> groups)
    {
        MyPermissionGroups = groups ?? [];
        NotifyStateChanged();
    }

    private void NotifyStateChanged() => OnChange?.Invoke();
}
