/*
 * Shows a single AlsalioGrid<T> in a padded MudPaper inside a div, optionally preceded by a bold
 * h3 title row with a right-side template beside it. Grid parameters, flags and templates are
 * passed through to the grid, and a null row template yields empty rows. A reference capture swaps
 * the placeholder grid field for the rendered instance. The public ReloadGrid, AddFilterItem and
 * RemoveFilterItem methods then delegate to whatever that field holds. The grouped page subclass
 * overrides rendering but reuses this field and these methods.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Model.Enums;

using BraroLio.Portal.Client.ViewModel.General;

namespace BraroLio.Portal.Client.Components.Pages
{
    [Authorize]
    public class AlsalioGridPage<T> : ComponentBase
    {
        [Parameter] public string? Title { get; set; }
        [Parameter] public AlsalioGridPageParameters<T>? GridPageParameters { get; set; } = default!;

        [Parameter] public RenderFragment? AlsalioGridPageHeaderContentTemplate { get; set; }
        [Parameter] public RenderFragment? AlsalioGridPageTitleRightContentTemplate { get; set; }
        [Parameter] public RenderFragment? AlsalioGridFilterContentTemplate { get; set; }
        [Parameter] public RenderFragment<T>? AlsalioGridPageRowContentTemplate { get; set; }
        [Parameter] public bool NoSearch { get; set; }
        [Parameter] public bool NoFilter { get; set; } = true;
        [Parameter] public bool MultiSelection { get; set; }
        [Parameter] public bool ShowSettingColumn { get; set; }
        [Parameter] public bool DisableButton { get; set; } = false;
        [Parameter] public int Elevation { get; set; } = 1;


        /// <summary>
        /// Starts as an unrendered instance so the delegating methods never dereference null. Calls
        /// made before the first render's reference capture therefore reach this placeholder rather
        /// than the displayed grid. It is protected so a subclass can store its own grid type here.
        /// </summary>
        protected AlsalioGrid<T> _alsalioGrid = new();

        /// <summary>
        /// Reloads whichever grid the most recent reference capture stored.
        /// </summary>
        public void ReloadGrid()
        {
            _alsalioGrid.Reload();
        }

        public void AddFilterItem(AlsalioGridPageFilterItemViewModel filter)
        {
            _alsalioGrid.AddFilterItem(filter);
        }

        public void RemoveFilterItem(string filterType)
        {
            _alsalioGrid.RemoveFilterItem(filterType);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The title row only appears for a non-empty Title, so the right-side template is
            // shown only alongside a title.
            if (!string.IsNullOrEmpty(Title))
            {
                builder.OpenComponent<MudItem>(1);
                builder.AddComponentParameter(2, "Class", "py-4");
                builder.AddComponentParameter(3, "xs", 12);
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<MudPaper>(5);
                    itemBuilder.AddComponentParameter(6, "Style", "display: flex; justify-content: space-between; background-color:transparent");
                    itemBuilder.AddComponentParameter(7, "Elevation", 0);
                    itemBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(titleBuilder =>
                    {
                        titleBuilder.OpenComponent<AlsalioText>(9);
                        titleBuilder.AddComponentParameter(10, "Typo", Typo.h3);
                        titleBuilder.AddComponentParameter(11, "FontWeight", TextFontWeight.Bold);
                        titleBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(textBuilder =>
                        {
                            textBuilder.AddContent(13, Title);
                        }));
                        titleBuilder.CloseComponent();
                        // Added inside the same flex paper after the text, so the space-between
                        // style pushes this content to the right edge opposite the title.
                        titleBuilder.AddContent(15, AlsalioGridPageTitleRightContentTemplate);
                    }));
                    itemBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }

            // Elevation defaults to 1, so the grid paper is raised unless the caller passes 0.
            builder.OpenComponent<MudPaper>(16);
            builder.AddComponentParameter(17, "Elevation", Elevation);
            builder.AddComponentParameter(18, "Style", "padding: 20px");
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenComponent<AlsalioGrid<T>>(20);
                paperBuilder.AddComponentParameter(21, "GridPageParameters", GridPageParameters);
                paperBuilder.AddComponentParameter(22, "NoSearch", NoSearch);
                paperBuilder.AddComponentParameter(23, "MultiSelection", MultiSelection);
                paperBuilder.AddComponentParameter(24, "DisableButton", DisableButton);
                paperBuilder.AddAttribute(25, "AlsalioGridHeaderContentTemplate", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(26, AlsalioGridPageHeaderContentTemplate);
                }));
                paperBuilder.AddAttribute(27, "AlsalioGridFilterContentTemplate", (RenderFragment)(filterBuilder =>
                {
                    filterBuilder.AddContent(28, AlsalioGridFilterContentTemplate);
                }));
                // Wraps the caller's row template, so a null template produces empty rows instead
                // of a null fragment call.
                paperBuilder.AddAttribute(29, "AlsalioGridRowContentTemplate", (RenderFragment<T>)(row => rowBuilder =>
                {
                    if (AlsalioGridPageRowContentTemplate != null)
                    {
                        rowBuilder.AddContent(30, AlsalioGridPageRowContentTemplate(row));
                    }
                }));
                // Runs after the grid renders and replaces the placeholder field, so later
                // ReloadGrid and filter calls reach the visible grid.
                paperBuilder.AddComponentReferenceCapture(31, component =>
                {
                    _alsalioGrid = (AlsalioGrid<T>)component;
                });
                paperBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            // Closes the outer div last, after the paper, to match the element opened before the
            // title item.
            builder.CloseElement();
        }
    }
}
