/*
 * Renders a read-only report dialog for one DataViewConfiguration, passed in through the Config
 * parameter. OnInitialized first flattens the display's grid subplot list into one string.
 * BuildRenderTree then builds the dialog by hand from nested RenderFragment delegates: a header
 * row, a scrollable grid holding the main config and display panels side by side, and then one
 * outlined panel per query. Small helpers wrap each heading, half-width grid item and label/value
 * row in its own region, so every call site spends a single sequence number. The only action is an
 * Ok button, which closes the dialog through the cascaded MudDialogInstance.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Controls.DataService
{
    public class DataServiceConfigReportDialog : AlsalioControlComponentBase
    {
        /// <summary>
        /// SVG markup that is passed unchanged as the MudIcon Icon parameter in the header row.
        /// </summary>
        private const string SectionIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M19,5v14H5V5H19 M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3L19,3z\"/></g><path d=\"M14,17H7v-2h7V17z M17,13H7v-2h10V13z M17,9H7V7h10V9z\"/></g>";

        [Parameter]
        public DataViewConfiguration Config { get; set; } = new();

        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog host, and used by Submit and Cancel to end
        /// the dialog.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }
        /// <summary>
        /// Computed once in OnInitialized and only read by BuildDisplay, so later changes to
        /// Config.Display.GridSubplot will not show until the component is initialized again.
        /// </summary>
        private string _gridSubplotString = string.Empty;

        protected override void OnInitialized()
        {
            // Because of the null-conditional chain, a missing Display or GridSubplot makes the
            // count test false and leaves the string empty.
            var gridSubplots = Config.Display?.GridSubplot;
            if (gridSubplots?.Count > 0)
            {
                // Every entry that is a List<string> overwrites the string, so the last such entry
                // wins. For example, entries ["a","b"] then ["c"] give "c". Entries of any other
                // type are ignored.
                foreach (var gridSubplot in Config.Display!.GridSubplot!)
                {
                    if (gridSubplot is List<string> innerList)
                    {
                        _gridSubplotString = string.Join(", ", innerList);
                    }
                }
            }
            base.OnInitialized();
        }

        /// <summary>
        /// Closes the dialog without a result value. It is wired to the Ok button in BuildActions.
        /// </summary>
        void Submit() => MudDialog.Close();
        void Cancel() => MudDialog.Cancel();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The dialog gets two fragments: the report body as DialogContent and the Ok button as
            // DialogActions.
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddComponentParameter(1, "Style", "min-width:800px; min-height: 480px;");
            builder.AddAttribute(2, "DialogContent", (RenderFragment)BuildContent);
            builder.AddAttribute(3, "DialogActions", (RenderFragment)BuildActions);
            builder.CloseComponent();
        }

        private void BuildContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Style", "margin:10px 0; min-height: 370px");
            // The paper's child content has two parts: a flex row with the icon next to the h4
            // heading, and below it a container that limits the report height.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenElement(0, "div");
                paper.AddAttribute(1, "style", "display: flex; align-items: center");
                paper.OpenComponent<MudIcon>(2);
                paper.AddComponentParameter(3, "Size", Size.Medium);
                paper.AddComponentParameter(4, "Style", "margin:0 10px 0 0; color: var(--mud-palette-text-secondary)");
                paper.AddComponentParameter(5, "Icon", SectionIcon);
                paper.CloseComponent();
                AddHeading(paper, 6, Typo.h4, "Configurations");
                paper.CloseElement();

                paper.OpenElement(7, "div");
                // Content taller than 700px scrolls vertically inside the dialog, and horizontal
                // scrolling is suppressed.
                paper.AddAttribute(8, "style", "max-height: 700px; overflow: scroll; overflow-x: hidden");
                paper.OpenComponent<MudGrid>(9);
                paper.AddComponentParameter(10, "Spacing", 3);
                paper.AddComponentParameter(11, "Class", "gap-0");
                paper.AddAttribute(12, "ChildContent", (RenderFragment)(grid =>
                {
                    // Grid item spans the full width at both breakpoints, so the whole report sits
                    // in one column.
                    grid.OpenComponent<MudItem>(0);
                    grid.AddComponentParameter(1, "sm", 12);
                    grid.AddComponentParameter(2, "md", 12);
                    grid.AddAttribute(3, "ChildContent", (RenderFragment)BuildReport);
                    grid.CloseComponent();
                }));
                paper.CloseComponent();
                paper.CloseElement();
            }));
            builder.CloseComponent();
        }

        private void BuildReport(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(paper =>
            {
                // Top grid places the main config and display panels side by side. AddHalfItem
                // gives them sequences 0 and 1 inside their own regions.
                paper.OpenComponent<MudGrid>(0);
                paper.AddAttribute(1, "ChildContent", (RenderFragment)(grid =>
                {
                    AddHalfItem(grid, 0, BuildMainConfig);
                    AddHalfItem(grid, 1, BuildDisplay);
                }));
                paper.CloseComponent();

                AddHeading(paper, 2, Typo.h6, "Queries");
                // Each query reuses sequences 3 to 7 on every pass, so the renderer tells the
                // query panels apart only by their order in Config.Queries.
                foreach (var query in Config.Queries)
                {
                    paper.OpenComponent<MudPaper>(3);
                    paper.AddComponentParameter(4, "Outlined", true);
                    paper.AddComponentParameter(5, "Elevation", 0);
                    paper.AddComponentParameter(6, "Style", "padding:10px; margin: 10px 10px 10px 0");
                    paper.AddAttribute(7, "ChildContent", (RenderFragment)(queryPaper =>
                    {
                        queryPaper.OpenComponent<MudGrid>(0);
                        queryPaper.AddAttribute(1, "ChildContent", (RenderFragment)(grid =>
                        {
                            // The lambdas capture the loop variable, so each panel renders its own
                            // query. In C# 5 and later, foreach creates a fresh variable on each
                            // pass.
                            AddHalfItem(grid, 0, item => BuildQuery(item, query));
                            AddHalfItem(grid, 1, item => BuildRenderDefinition(item, query));
                        }));
                        queryPaper.CloseComponent();
                    }));
                    paper.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        private void BuildMainConfig(RenderTreeBuilder builder)
        {
            // Config values are shown as they are. AddLabelValue passes each one straight to the
            // label/value component with no formatting.
            AddHeading(builder, 0, Typo.h6, "Main config");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "style", "margin:10px 0");
            AddLabelValue(builder, 3, "Account:", Config.Account);
            AddLabelValue(builder, 4, "Customer:", Config.Customer);
            AddLabelValue(builder, 5, "Site Code:", Config.SiteCode);
            AddLabelValue(builder, 6, "Duration:", Config.Duration);
            AddLabelValue(builder, 7, "Interval:", Config.Interval);
            builder.CloseElement();
        }

        private void BuildDisplay(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            AddHeading(builder, 1, Typo.h6, "Display");
            // When Display is null, only the "Display" heading is rendered, inside an otherwise
            // empty div.
            if (Config.Display != null)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "style", "margin:10px 0");
                AddLabelValue(builder, 4, "Title:", Config.Display.Title);
                AddLabelValue(builder, 5, "RowNumber:", Config.Display.RowNumber.ToString());
                AddLabelValue(builder, 6, "ColumnNumber:", Config.Display.ColumnNumber.ToString());
                // Shows the value prepared in OnInitialized, which is empty when no subplot entry
                // was a List<string>.
                AddLabelValue(builder, 7, "GridSubplot:", _gridSubplotString);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private void BuildQuery(RenderTreeBuilder builder, DataViewConfiguration.QueryDefinition query)
        {
            // The query name appears twice: as the panel heading and again as the first labeled
            // row.
            AddHeading(builder, 0, Typo.h6, query.Name);
            builder.OpenElement(1, "div");
            AddLabelValue(builder, 2, "Name:", query.Name);
            AddLabelValue(builder, 3, "Account:", query.Account);
            AddLabelValue(builder, 4, "DataSource:", query.DataSource);
            AddLabelValue(builder, 5, "Series:", query.Series);
            AddLabelValue(builder, 6, "Values:", query.Values);
            AddLabelValue(builder, 7, "Categories:", query.Categories);
            AddLabelValue(builder, 8, "Group:", query.GroupNumber.ToString());
            // The Accounts row is left out entirely when the list is null. An empty list still
            // renders the row with an empty value.
            if (query.Accounts != null)
            {
                AddLabelValue(builder, 9, "Accounts:", string.Join(", ", query.Accounts));
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the query's Display settings in the right half of that query's panel. Numeric
        /// and boolean values such as RangeSlider are turned into text with ToString.
        /// </summary>
        private void BuildRenderDefinition(RenderTreeBuilder builder, DataViewConfiguration.QueryDefinition query)
        {
            AddHeading(builder, 0, Typo.h6, "Render Definition");
            builder.OpenElement(1, "div");
            AddLabelValue(builder, 2, "Target:", query.Display.Target);
            AddLabelValue(builder, 3, "Title:", query.Display.Title);
            AddLabelValue(builder, 4, "Category:", query.Display.Category);
            AddLabelValue(builder, 5, "Series:", query.Display.Series);
            AddLabelValue(builder, 6, "Value:", query.Display.Value);
            AddLabelValue(builder, 7, "RangeSlider:", query.Display.RangeSlider.ToString());
            AddLabelValue(builder, 8, "XAxisFrom:", query.Display.XAxisFrom);
            AddLabelValue(builder, 9, "YAxisTitle:", query.Display.YAxisTitle);
            AddLabelValue(builder, 10, "XAxisTitle:", query.Display.XAxisTitle);
            AddLabelValue(builder, 11, "YAxisSide:", query.Display.YAxisSide);
            AddLabelValue(builder, 12, "YAxisAnchor:", query.Display.YAxisAnchor);
            AddLabelValue(builder, 13, "YAxisOverlaying:", query.Display.YAxisOverlaying);
            builder.CloseElement();
        }

        private void BuildActions(RenderTreeBuilder builder)
        {
            // Only one action button is built. Clicking it calls Submit, so the dialog closes
            // rather than being canceled.
            builder.OpenComponent<MudButton>(0);
            builder.AddComponentParameter(1, "Color", Color.Primary);
            builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Ok")));
            builder.CloseComponent();
        }

        private void AddHeading(RenderTreeBuilder builder, int sequence, Typo typo, string text)
        {
            // Opening a region restarts sequence numbering at 0 inside it, so callers give one
            // sequence per heading no matter how many frames it adds.
            builder.OpenRegion(sequence);
            builder.OpenComponent<AlsalioText>(0);
            builder.AddComponentParameter(1, "Style", "padding:10px 0");
            builder.AddComponentParameter(2, "Typo", typo);
            // Uses the light palette's secondary text color. If Theme is null, the ThemeColor
            // parameter receives null.
            builder.AddComponentParameter(3, "ThemeColor", Theme?.PaletteLight.TextSecondary);
            builder.AddComponentParameter(4, "FontWeight", TextFontWeight.Bold);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Static because it uses no instance state. The caller supplies the fragment, either a
        /// method group such as BuildMainConfig or a lambda that captures a query.
        /// </summary>
        private static void AddHalfItem(RenderTreeBuilder builder, int sequence, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "sm", 12);
            // Full width on small screens and half width from the md breakpoint up, so two calls
            // share one row on wider screens.
            builder.AddComponentParameter(2, "md", 6);
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// One AlsalioLabelValuePair per row. The region lets each call site keep a single sequence
        /// number.
        /// </summary>
        private static void AddLabelValue(RenderTreeBuilder builder, int sequence, string label, string value)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<AlsalioLabelValuePair>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "Value", value);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
