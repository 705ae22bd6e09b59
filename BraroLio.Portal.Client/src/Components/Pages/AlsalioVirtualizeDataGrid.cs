/*
 * Wraps a MudBlazor MudDataGrid<T> in a reusable component. It passes its own parameters to the
 * grid through a hand-built render tree and sets some grid options to fixed values: manual edit
 * trigger, multi-selection, single-column sort, dense rows and a fixed header. The grid's edit and
 * selection events are relayed to the caller's callbacks. Columns come from the caller's template,
 * with a selection column optionally placed first. A style block after the grid hides the table
 * footer and the pagination spacer.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages
{
    [Authorize]
    public class AlsalioVirtualizeDataGrid<T> : ComponentBase
    {
        [Parameter]
        public List<T>? Items { get; set; }

        [Parameter]
        public RenderFragment? AlsalioDataGridColumnTemplate { get; set; }

        [Parameter]
        public EventCallback<IEnumerable<T>> OnSelectedItemsChanged { get; set; }

        [Parameter]
        public bool Selection { get; set; } = true;

        [Parameter]
        public bool ReadOnly { get; set; } = true;

        [Parameter]
        public bool Virtualize { get; set; } = true;

        /// <summary>
        /// Passed unchanged to the grid's Height as a CSS length.
        /// </summary>
        [Parameter]
        public string? GridHeight { get; set; } = "600px";

        /// <summary>
        /// Becomes an inline row style, so 50 gives "height:50px".
        /// </summary>
        [Parameter]
        public int CellHeight { get; set; } = 50;

        /// <summary>
        /// Edit cell, Edit row
        /// </summary>
        [Parameter]
        public DataGridEditMode EditMode { get; set; } = DataGridEditMode.Cell;

        [Parameter]
        public DialogOptions EditDialogOptions { get; set; } = new DialogOptions() { FullWidth = true };

        [Parameter]
        public EventCallback<T> OnCanceledEditingItem { get; set; }

        [Parameter]
        public EventCallback<T> OnCommittedItemChanges { get; set; }

        [Parameter]
        public EventCallback<T> OnStartedEditingItem { get; set; }

        /// <summary>
        /// Passes the grid's selected set to the caller unchanged; the callback receives it as an
        /// IEnumerable.
        /// </summary>
        private void SelectedItemsChanged(HashSet<T> items)
        {
            OnSelectedItemsChanged.InvokeAsync(items);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers are fixed constants for each call site, so Blazor can diff the
            // tree between renders; they must not be computed at runtime.
            builder.OpenComponent<MudDataGrid<T>>(0);
            builder.AddComponentParameter(1, "EditDialogOptions", EditDialogOptions);
            // MudDataGrid declares these as nullable enum parameters; a boxed enum value sets them.
            builder.AddComponentParameter(2, "EditMode", EditMode);
            builder.AddComponentParameter(3, "ReadOnly", ReadOnly);
            // Editing starts only when triggered explicitly, not by clicking a row or cell.
            builder.AddComponentParameter(4, "EditTrigger", DataGridEditTrigger.Manual);
            // A new wrapper is created on each render. Each wrapper forwards the edited item to
            // the caller's matching callback.
            builder.AddComponentParameter(5, "CommittedItemChanges",
                EventCallback.Factory.Create<T>(this, item => OnCommittedItemChanges.InvokeAsync(item)));
            builder.AddComponentParameter(6, "CanceledEditingItem",
                EventCallback.Factory.Create<T>(this, item => OnCanceledEditingItem.InvokeAsync(item)));
            builder.AddComponentParameter(7, "StartedEditingItem",
                EventCallback.Factory.Create<T>(this, item => OnStartedEditingItem.InvokeAsync(item)));
            // Multi-selection is always on; Selection only controls whether the checkbox column is
            // rendered.
            builder.AddComponentParameter(8, "MultiSelection", true);
            builder.AddComponentParameter(9, "SelectedItemsChanged",
                EventCallback.Factory.Create<HashSet<T>>(this, new Action<HashSet<T>>(SelectedItemsChanged)));
            builder.AddComponentParameter(10, "Items", Items);
            builder.AddComponentParameter(11, "Elevation", 0);
            builder.AddComponentParameter(12, "Virtualize", Virtualize);
            builder.AddComponentParameter(13, "Height", GridHeight);
            builder.AddComponentParameter(14, "FixedHeader", true);
            builder.AddComponentParameter(15, "Hover", true);
            builder.AddComponentParameter(16, "Dense", true);
            builder.AddComponentParameter(17, "RowStyle", $"height:{CellHeight}px");
            builder.AddComponentParameter(18, "SortMode", SortMode.Single);
            // With no column template, the fragment renders nothing, not even the selection
            // column.
            builder.AddAttribute(19, "Columns", (RenderFragment)(columnsBuilder =>
            {
                if (AlsalioDataGridColumnTemplate != null)
                {
                    if (Selection)
                    {
                        columnsBuilder.OpenComponent<SelectColumn<T>>(20);
                        columnsBuilder.CloseComponent();
                    }
                    columnsBuilder.AddContent(21, AlsalioDataGridColumnTemplate);
                }
            }));
            builder.CloseComponent();
            // Emitted after the grid and marked !important, so these rules override MudBlazor's
            // own table styles.
            builder.AddMarkupContent(22, "<style>\r\n    /* Hide mud-table footer */\r\n    .mud-table-foot {\r\n        display: none !important;\r\n    }\r\n    /* Change pagination position from end to head */\r\n    .mud-table-pagination-spacer {\r\n        display: none !important;\r\n    }\r\n\r\n    .mud-table-pagination .mud-select {\r\n        flex-grow: 0 !important;\r\n    }\r\n</style>");
        }
    }
}
