/*
 * Settings for one action button: caption, async click handler, MudBlazor colour, an optional
 * permission requirement and a permission flag that defaults to false.
 */
using MudBlazor;

namespace BraroLio.Portal.Client.ViewModel.General;

public class AlsalioButtonParameter
{
    public string ButtonText { get; set; } = "Button1";
    public Func<Task>? OnClickAsync { get; set; }
    public Color Color { get; set; } = Color.Secondary;
    public AlsalioPermissionParameter? Permission { get; set; }
    public bool HasPermission { get; set; } = false;
}
