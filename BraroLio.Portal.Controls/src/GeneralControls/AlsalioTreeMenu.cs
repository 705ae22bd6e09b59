using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls;

/// <summary>
/// The portal's drop-down menu that holds a tree: a MudMenu with its activator and content.
/// </summary>
public class AlsalioTreeMenu : MudMenu
{
}
