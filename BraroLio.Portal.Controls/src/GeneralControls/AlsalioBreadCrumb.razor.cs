/*
 * Carries a parent-supplied list of MudBlazor breadcrumb items, marked EditorRequired so omitting
 * it warns.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public partial class AlsalioBreadCrumb : ComponentBase
    {
        [Parameter]
        [EditorRequired]
        public List<BreadcrumbItem> Breadcrumbs { get; set; } = new List<BreadcrumbItem>();
    }
}
