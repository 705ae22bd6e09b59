/*
 * Wraps a MudBlazor MudDataGrid<T> and builds its render tree by hand, turning the wrapper's own
 * parameters into grid parameters. Rendering takes one of two shapes. With a toolbar template, the
 * grid gets a toolbar, column options, column resizing and a pager that is always shown. Without
 * one, it gets a fixed-header option and a pager shown only when the items overflow one page, and
 * the grid instance is captured into a field. Edit and selection events are forwarded to the
 * parent's callbacks, and the selected set is kept in SelectedItems so the parent can replace or
 * clear it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Controls
{
    public class AlsalioDataGrid<T> : AlsalioControlComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The progress bar sits above the grid rather than replacing it, so rows already
            // loaded stay visible while Loading is true.
            if (Loading)
            {
                builder.OpenComponent<MudProgressLinear>(0);
                builder.AddComponentParameter(1, "Color", MudBlazor.Color.Primary);
                builder.AddComponentParameter(2, "Indeterminate", true);
                builder.CloseComponent();
            }

            // Each callback is created with this component as receiver, so a grid event re-renders
            // the wrapper as well as invoking the parent's handler; an unset parent callback makes
            // InvokeAsync do nothing.
            var committedItemChanges = EventCallback.Factory.Create<T>(this, item => OnCommittedItemChanges.InvokeAsync(item));
            var canceledEditingItem = EventCallback.Factory.Create<T>(this, item => OnCanceledEditingItem.InvokeAsync(item));
            var startedEditingItem = EventCallback.Factory.Create<T>(this, item => OnStartedEditingItem.InvokeAsync(item));
            // Selection changes are routed through SelectedItemsChanged, which stores the new set
            // before telling the parent.
            var selectedItemsChanged = EventCallback.Factory.Create<HashSet<T>>(this, SelectedItemsChanged);
            // FixPage replaces the selectable sizes with the single option in FixPageSize: FixPage
            // true gives [10], false gives PageSizeOptions, by default [10, 25, 50, 100].
            var pageSizes = FixPage ? FixPageSize : PageSizeOptions;
            // CellHeight becomes an inline row height; for example, the default 54 yields
            // "height:54px" on every row.
            var rowStyle = $"height:{CellHeight}px";

            // The two branches use separate sequence-number ranges (3 to 37 and 38 to 67). When a
            // toolbar template appears or disappears, the Blazor diff therefore sees different
            // frames and replaces the grid instead of patching mismatched parameters.
            if (ToolBarContentTemplate != null)
            {
                builder.OpenComponent<MudDataGrid<T>>(3);
                builder.AddComponentParameter(4, "EditDialogOptions", EditDialogOptions);
                builder.AddComponentParameter(5, "EditMode", (DataGridEditMode?)EditMode);
                builder.AddComponentParameter(6, "ReadOnly", ReadOnly);
                // Editing is triggered by clicking a row; whether any edit happens still depends
                // on ReadOnly, which defaults to true.
                builder.AddComponentParameter(7, "EditTrigger", (DataGridEditTrigger?)DataGridEditTrigger.OnRowClick);
                builder.AddComponentParameter(8, "CommittedItemChanges", committedItemChanges);
                builder.AddComponentParameter(9, "CanceledEditingItem", canceledEditingItem);
                builder.AddComponentParameter(10, "StartedEditingItem", startedEditingItem);
                builder.AddComponentParameter(11, "RowsPerPage", RowsPerPage);
                // MultiSelection is forced on; whether a checkbox column appears is decided
                // separately by Selection in the Columns fragment.
                builder.AddComponentParameter(12, "MultiSelection", true);
                builder.AddComponentParameter(13, "SelectedItemsChanged", selectedItemsChanged);
                builder.AddComponentParameter(14, "SelectedItems", SelectedItems);
                builder.AddComponentParameter(15, "Items", (IEnumerable<T>)Items);
                builder.AddComponentParameter(16, "Elevation", 0);
                builder.AddComponentParameter(17, "Hover", Hover);
                builder.AddComponentParameter(18, "Dense", true);
                builder.AddComponentParameter(19, "Height", Height);
                builder.AddComponentParameter(20, "ShowMenuIcon", true);
                builder.AddComponentParameter(21, "ShowColumnOptions", ShowColumnOptions);
                builder.AddComponentParameter(22, "ColumnResizeMode", ResizeMode.Column);
                builder.AddComponentParameter(23, "QuickFilter", QuickFilter);
                builder.AddComponentParameter(24, "RowStyle", rowStyle);
                builder.AddComponentParameter(25, "SortMode", SortMode.Single);
                builder.AddComponentParameter(26, "Groupable", Groupable);
                builder.AddAttribute(27, "ToolBarContent", (RenderFragment)(toolbar =>
                {
                    if (ToolBarContentTemplate != null)
                    {
                        toolbar.AddContent(28, ToolBarContentTemplate);
                    }
                }));
                builder.AddAttribute(29, "Columns", (RenderFragment)(columns =>
                {
                    // Without a column template no columns are emitted at all, not even the
                    // selection column; with one, the selection column is emitted ahead of the
                    // template's columns.
                    if (AlsalioDataGridColumnTemplate != null)
                    {
                        if (Selection)
                        {
                            columns.OpenComponent<SelectColumn<T>>(30);
                            columns.CloseComponent();
                        }
                        columns.AddContent(31, AlsalioDataGridColumnTemplate);
                    }
                }));
                // In the toolbar branch the pager is always rendered, regardless of
                // HidePageFooter, item count or DisableRowsPerPage.
                builder.AddAttribute(32, "PagerContent", (RenderFragment)(pager =>
                {
                    pager.OpenComponent<MudDataGridPager<T>>(33);
                    pager.AddComponentParameter(34, "PageSizeOptions", pageSizes);
                    pager.CloseComponent();
                }));
                // When the grid has no rows, the message shown depends on Loading, so an empty
                // grid during a load is not reported as having no records.
                builder.AddAttribute(35, "NoRecordsContent", (RenderFragment)(noRecords =>
                {
                    if (Loading)
                    {
                        noRecords.AddMarkupContent(36, "<div>Loading...</div>");
                        return;
                    }
                    noRecords.AddMarkupContent(37, "<div>No Records</div>");
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudDataGrid<T>>(38);
                builder.AddComponentParameter(39, "EditDialogOptions", EditDialogOptions);
                builder.AddComponentParameter(40, "EditMode", (DataGridEditMode?)EditMode);
                builder.AddComponentParameter(41, "ReadOnly", ReadOnly);
                builder.AddComponentParameter(42, "EditTrigger", (DataGridEditTrigger?)DataGridEditTrigger.OnRowClick);
                builder.AddComponentParameter(43, "CommittedItemChanges", committedItemChanges);
                builder.AddComponentParameter(44, "CanceledEditingItem", canceledEditingItem);
                builder.AddComponentParameter(45, "StartedEditingItem", startedEditingItem);
                builder.AddComponentParameter(46, "RowsPerPage", RowsPerPage);
                builder.AddComponentParameter(47, "MultiSelection", true);
                builder.AddComponentParameter(48, "SelectedItemsChanged", selectedItemsChanged);
                builder.AddComponentParameter(49, "SelectedItems", SelectedItems);
                builder.AddComponentParameter(50, "Items", (IEnumerable<T>)Items);
                builder.AddComponentParameter(51, "Elevation", 0);
                builder.AddComponentParameter(52, "Hover", Hover);
                builder.AddComponentParameter(53, "Dense", true);
                builder.AddComponentParameter(54, "Height", Height);
                builder.AddComponentParameter(55, "RowStyle", rowStyle);
                builder.AddComponentParameter(56, "QuickFilter", QuickFilter);
                builder.AddComponentParameter(57, "SortMode", SortMode.Single);
                builder.AddComponentParameter(58, "Groupable", Groupable);
                // FixedHeader is passed only in this branch; in the toolbar branch it has no
                // effect.
                builder.AddComponentParameter(59, "FixedHeader", FixedHeader);
                builder.AddAttribute(60, "Columns", (RenderFragment)(columns =>
                {
                    if (AlsalioDataGridColumnTemplate != null)
                    {
                        if (Selection)
                        {
                            columns.OpenComponent<SelectColumn<T>>(61);
                            columns.CloseComponent();
                        }
                        columns.AddContent(62, AlsalioDataGridColumnTemplate);
                    }
                }));
                builder.AddAttribute(63, "PagerContent", (RenderFragment)(pager =>
                {
                    // The pager appears only when HidePageFooter is false, Items is non-null and
                    // there is more than one page: with RowsPerPage 10, 10 items show no pager and
                    // 11 items show it.
                    if (!HidePageFooter && Items != null && Items.Count > RowsPerPage)
                    {
                        pager.OpenComponent<MudDataGridPager<T>>(64);
                        // DisableRowsPerPage hides the page-size dropdown while keeping page
                        // navigation.
                        pager.AddComponentParameter(65, "PageSizeSelector", !DisableRowsPerPage);
                        pager.AddComponentParameter(66, "PageSizeOptions", pageSizes);
                        pager.CloseComponent();
                    }
                }));
                // Only this branch captures the grid instance; in the toolbar branch datagrid
                // keeps whatever it held before, initially the instance from its field
                // initializer.
                builder.AddComponentReferenceCapture(67, reference => datagrid = (MudDataGrid<T>)reference);
                builder.CloseComponent();
            }

            // The style element is emitted after the grid in both branches and is not scoped, so
            // its rules apply to every MudBlazor table on the page, not just this grid.
            builder.AddMarkupContent(68, "<style>\r\n\t/* Hide mud-table footer */\r\n\t.mud-table-foot {\r\n\t\tdisplay: none !important;\r\n\t}\r\n\t/* Change pagination position from end to head */\r\n\t.mud-table-pagination-spacer {\r\n\t\tdisplay: none !important;\r\n\t}\r\n\t.mud-table-pagination .mud-select {\r\n\t\tflex-grow: 0 !important;\r\n\t}\r\n</style>");
        }

        /// <summary>
        /// <para>
        /// Uses Database Records as data source for the DataGrid
        /// </para>
        /// </summary>
        [Parameter]
        public List<T> Items { get; set; }

        [Parameter]
        public RenderFragment AlsalioDataGridColumnTemplate { get; set; }

        [Parameter]
        public RenderFragment ChildRowContentTemplate { get; set; }

        [Parameter]
        public RenderFragment ToolBarContentTemplate { get; set; }

        [Parameter]
        public EventCallback<IEnumerable<T>> OnSelectedItemsChanged { get; set; }

        /// <summary>
        /// Defaults to an empty set so OnResetClick can clear it before any selection has happened;
        /// a set passed in by a parent is held by reference, not copied.
        /// </summary>
        [Parameter]
        public HashSet<T> SelectedItems { get; set; } = new HashSet<T>();
        /// <summary>
        /// <para>
        /// Sets the options for the available number of rows per page. The default values are [10, 25, 50, 100].
        /// </para>
        /// </summary>
        [Parameter]
        public int[] PageSizeOptions { get; set; } = new int[] { 10, 25, 50, 100 };

        [Parameter]
        public bool FixPage { get; set; } = false;

        /// <summary>
        /// <para>Use this to enable/disable the Selection mechanism of the Datagrid.</para>
        /// </summary>
        [Parameter]
        public bool Selection { get; set; } = true;

        /// <summary>
        /// <para>Use this to toggle the visibility of the Options menu for enabling/disabling columns</para>
        /// </summary>
        [Parameter]
        public bool ShowColumnOptions { get; set; }

        [Parameter]
        public int RowsPerPage { get; set; } = 10;

        [Parameter]
        public bool ReadOnly { get; set; } = true;

        [Parameter]
        public bool Hover { get; set; } = true;

        [Parameter]
        public DialogOptions EditDialogOptions { get; set; }

        [Parameter]
        public int CellHeight { get; set; } = 54; // minimum height of a datagrid cell

        [Parameter]
        public DataGridEditMode EditMode { get; set; } = DataGridEditMode.Cell;



        [Parameter]
        public EventCallback<T> OnCanceledEditingItem { get; set; }

        [Parameter]
        public EventCallback<T> OnCommittedItemChanges { get; set; }

        [Parameter]
        public EventCallback<T> OnStartedEditingItem { get; set; }

        /// <summary>
        /// Page-size list used instead of PageSizeOptions when FixPage is true.
        /// </summary>
        private int[] FixPageSize { get; set; } = new int[] { 10 };

        [Parameter]
        public Func<T, bool> QuickFilter { get; set; }

        [Parameter]
        public bool Loading { get; set; } = false;

        [Parameter]
        public string Height { get; set; }

        [Parameter]
        public bool Groupable { get; set; }

       [Parameter]
       public bool HidePageFooter { get; set; }

        [Parameter]
        public bool NoPagination { get; set; }

        [Parameter]
        public bool FixedHeader { get; set; }


        [Parameter]
        public bool DisableRowsPerPage { get; set; }


        // we handle the item selection outside, because we want the Datagrid to be as dumb as possible, so only rendering its data
        // so its better to pass a EventCallback to it and get notified ...
        private void SelectedItemsChanged(HashSet<T> items)
        {
            // Storing the set first means the next render hands the grid the same instance the
            // parent is notified with.
            SelectedItems = items;
            OnSelectedItemsChanged.InvokeAsync(items);
        }

        MudDataGrid<T> datagrid = new();
        /// <summary>
        /// For parents holding a reference to this component: assigning a parameter property from
        /// code does not re-render by itself, so StateHasChanged pushes the new set into the grid.
        /// </summary>
        public void UpdateSelectedItems(HashSet<T> items)
        {
            SelectedItems = items;
            this.StateHasChanged();
        }
        /// <summary>
        /// Clears the current set in place, which also empties a set the parent passed in; no
        /// re-render is requested, so the grid shows the cleared selection on its next render.
        /// </summary>
        public void OnResetClick()
        {
            SelectedItems.Clear();
        }
    }
}
