/*
 * Shows a page that wraps an AlsalioGridGroup<T, TChild> in a transparent MudPaper and MudGrid,
 * with an optional h3 title row above it. It reuses the base page's grid parameters and flags,
 * adds child-grid parameters, a selector value, a visibility parameter and a column count, and
 * passes them all to the grouped grid. The row and child templates are wrapped in fragments that
 * emit nothing when the caller left them null. A reference capture stores the rendered grouped
 * grid in the inherited grid field, so the base page's ReloadGrid and filter methods act on it
 * once it has rendered.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BraroLio.Portal.Client.ViewModel.General;

namespace BraroLio.Portal.Client.Components.Pages
{
    [Authorize]
    public class AlsalioGridGroupPage<T, TChild> : AlsalioGridPage<T>
    {
        [Parameter] public string ValueGroupParams { get; set; } = string.Empty; 
        
        [Parameter]
        public RenderFragment<T>? AlsalioGridGroupRowContentTemplate { get; set; }

        [Parameter]
        public RenderFragment? AlsalioGridGroupPageHeaderContentTemplate { get; set; }

        [Parameter]
        public RenderFragment? AlsalioGridGroupChildHeaderContentTemplate { get; set; }

        [Parameter]
        public RenderFragment<TChild>? AlsalioGridChildRowContentTemplate { get; set; }

        [Parameter]
        public AlsalioGridPageChildParameters<TChild>? ChildGridPageParameters { get; set; }
      
        [Parameter]
        public string? SelectorValue { get; set; } 

        [Parameter]
        public string? ChildContentVisibleParam { get; set; }

        [Parameter]
        public EventCallback<T> OnExpandClick { get; set; }

        [Parameter]
        public int ColumnCount { get; set; } 

        /// <summary>
        /// Passes the given row to OnExpandClick; when no handler is bound, the default
        /// EventCallback's InvokeAsync completes without calling anything.
        /// </summary>
        private async Task OpenSiteDetails(T? dataModel)
        {
            await OnExpandClick.InvokeAsync(dataModel);
        }

        /// <summary>
        /// Fully replaces the base page's rendering without calling it, so the base's bold title
        /// with a right-side template and its Elevation parameter are not used here. The literal
        /// sequence numbers let the renderer match frames between renders, so they must stay
        /// hardcoded and rise in source order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "d-flex");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddComponentParameter(3, "Style", "height: 100%; background-color: transparent");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenComponent<MudGrid>(5);
                paperBuilder.AddComponentParameter(6, "Class", "pa-5");
                paperBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    // Both null and empty titles skip the whole title item, and the frames
                    // numbered 8 to 15 are then simply absent from the tree.
                    if (!string.IsNullOrEmpty(Title))
                    {
                        gridBuilder.OpenComponent<MudItem>(8);
                        gridBuilder.AddComponentParameter(9, "Class", "py-4");
                        gridBuilder.AddComponentParameter(10, "xs", 12);
                        gridBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(titleItemBuilder =>
                        {
                            titleItemBuilder.OpenComponent<MudText>(12);
                            titleItemBuilder.AddComponentParameter(13, "Typo", Typo.h3);
                            titleItemBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(textBuilder =>
                            {
                                textBuilder.AddContent(15, Title);
                            }));
                            titleItemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();
                    }

                    gridBuilder.OpenComponent<MudItem>(16);
                    gridBuilder.AddComponentParameter(17, "xs", 12);
                    gridBuilder.AddComponentParameter(18, "Class", "mb-5");
                    gridBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        // Parameter names are matched by string against the grouped grid's
                        // properties, so a misspelt or renamed name throws when parameters are
                        // set. Note that ChildContentVisibleParam is passed under the name
                        // ChildContentShowParam.
                        itemBuilder.OpenComponent<AlsalioGridGroup<T, TChild>>(20);
                        itemBuilder.AddComponentParameter(21, "GridChildPageParameters", ChildGridPageParameters);
                        itemBuilder.AddComponentParameter(22, "GridPageParameters", GridPageParameters);
                        itemBuilder.AddComponentParameter(23, "NoSearch", NoSearch);
                        itemBuilder.AddComponentParameter(24, "MultiSelection", MultiSelection);
                        itemBuilder.AddComponentParameter(25, "DisableButton", DisableButton);
                        itemBuilder.AddComponentParameter(26, "SelectorValue", SelectorValue);
                        itemBuilder.AddComponentParameter(27, "ChildContentShowParam", ChildContentVisibleParam);
                        itemBuilder.AddComponentParameter(28, "ColumnCount", ColumnCount);
                        // Wraps the page-level header template in a new fragment each render, so
                        // the current value of the property is emitted.
                        itemBuilder.AddAttribute(29, "AlsalioGridGroupPageHeaderContentTemplate", (RenderFragment)(headerBuilder =>
                        {
                            headerBuilder.AddContent(30, AlsalioGridGroupPageHeaderContentTemplate);
                        }));
                        // The closure reads the template property when each row renders rather
                        // than when the fragment is built, so a template supplied on a later
                        // render takes effect, and a null one leaves the row empty.
                        itemBuilder.AddAttribute(31, "AlsalioGridGroupRowContentTemplate", (RenderFragment<T>)(row => rowBuilder =>
                        {
                            if (AlsalioGridGroupRowContentTemplate != null)
                            {
                                rowBuilder.AddContent(32, AlsalioGridGroupRowContentTemplate(row));
                            }
                        }));
                        itemBuilder.AddAttribute(33, "AlsalioGridGroupChildHeaderContentTemplate", (RenderFragment)(childHeaderBuilder =>
                        {
                            if (AlsalioGridGroupChildHeaderContentTemplate != null)
                            {
                                childHeaderBuilder.AddContent(34, AlsalioGridGroupChildHeaderContentTemplate);
                            }
                        }));
                        // Same pattern as the group row template, but typed on TChild, so each
                        // child item is handed to the caller's child row template.
                        itemBuilder.AddAttribute(35, "AlsalioGridChildRowContentTemplate", (RenderFragment<TChild>)(childRow => childRowBuilder =>
                        {
                            if (AlsalioGridChildRowContentTemplate != null)
                            {
                                childRowBuilder.AddContent(36, AlsalioGridChildRowContentTemplate(childRow));
                            }
                        }));
                        itemBuilder.AddComponentReferenceCapture(37, component =>
                        {
                            // The cast must succeed because the field is typed as AlsalioGrid<T>, so
                            // AlsalioGridGroup<T, TChild> has to derive from it. The inherited
                            // ReloadGrid and filter methods then act on the grouped grid.
                            _alsalioGrid = (AlsalioGridGroup<T, TChild>)component;
                        });
                        itemBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                paperBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
