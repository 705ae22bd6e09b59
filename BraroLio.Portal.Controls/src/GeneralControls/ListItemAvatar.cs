using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BraroLio.Portal.Controls.GeneralControls;

/// <summary>
/// A list item's avatar: the icon in a MudAvatar with the given class (MudListItem's avatar
/// content); no icon gives no avatar.
/// </summary>
internal static class ListItemAvatar
{
    public static RenderFragment? Render(string? icon, string? avatarClass)
    {
        if (string.IsNullOrEmpty(icon))
        {
            return null;
        }
        return builder =>
        {
            builder.OpenComponent<MudAvatar>(0);
            builder.AddComponentParameter(1, nameof(MudAvatar.Class), avatarClass);
            builder.AddAttribute(2, nameof(MudAvatar.ChildContent), (RenderFragment)(avatar =>
            {
                avatar.OpenComponent<MudIcon>(3);
                avatar.AddComponentParameter(4, nameof(MudIcon.Icon), icon);
                avatar.CloseComponent();
            }));
            builder.CloseComponent();
        };
    }
}
