/*
 * Describes one tab for AlsalioForm: its body content, header text and disabled state.
 */
using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Client.Components.UI.AlsalioForm
{
    public class TabView
    {
        public RenderFragment Component { get; set; }
        public string Label { get; set; } = string.Empty;
        public bool DisableTab { get; set; } = false;
    }
}
