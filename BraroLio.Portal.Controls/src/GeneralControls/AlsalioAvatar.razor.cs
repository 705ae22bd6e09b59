/*
 * Holds avatar parameters: image source, text, width and height defaulting to 50, and a MudBlazor
 * Size defaulting to Medium.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public partial class AlsalioAvatar : ComponentBase
    {
        [Parameter]
        public string ImageSrc { get; set; }

        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public int Width { get; set; } = 50;

        [Parameter]
        public int Height { get; set; } = 50;

        [Parameter]
        public Size Size { get; set; } = Size.Medium;
    }
}
