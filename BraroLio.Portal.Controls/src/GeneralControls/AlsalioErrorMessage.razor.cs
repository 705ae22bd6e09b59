/*
 * Defines an error message component through its parameters: message, description, code, link, a
 * size and type from the nested enums, extra key/value details and child content. A Visible flag
 * defaults to true. The only private state is a flag that ToggleOpen flips for a small pop-up.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Collections.Generic;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public partial class AlsalioErrorMessage : ComponentBase
    {
        /// <summary>
        /// Medium is the first member, so a Size left unset is Medium.
        /// </summary>
        public enum ErrorSize
        {
            Medium,
            xSmall,
            Small,
            Large,
            xLarge,
            FullScreen
        }
        /// <summary>
        /// General is the first member, so a Type left unset is General.
        /// </summary>
        public enum ErrorType
        {
            General,
            User,
            Security,
            System
        }

        private bool _ShowSmallPop;

        [Parameter]
        public string Message { get; set; }

        [Parameter]
        public string Description { get; set; }

        [Parameter]
        public string Code { get; set; }

        [Parameter]
        public string Link { get; set; }

        [Parameter]
        public ErrorSize Size { get; set; }

        [Parameter]
        public ErrorType Type { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public Dictionary<string, string> Additional { get; set; }

        [Parameter]
        public bool Visible { get; set; } = true;

       
        private void ToggleOpen()
        {
            _ShowSmallPop = !_ShowSmallPop;
        }
    }
}
