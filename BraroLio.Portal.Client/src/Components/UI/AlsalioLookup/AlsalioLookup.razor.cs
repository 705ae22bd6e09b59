/*
 * A lookup dialog card with a close button, a server-backed AlsalioTable of AlsalioLookupItem
 * rows, and a confirm button. Rows are loaded through ServerDataApiAsync. Clicking a row toggles
 * IsSelected on the entry with the same Index in Parameters.Items, so the selection lives in that
 * list, not in the table. Search text typed in the table is forwarded to OnLookupSearch, and
 * closing is forwarded to OnLookupClose. The confirm button calls OnSelectionConfirm and passes
 * its boolean result to AlsalioProcessButton.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI.AlsalioTable;
using BraroLio.Portal.Client.Components.UI.AlsalioTable.TableHeader;

namespace BraroLio.Portal.Client.Components.UI.AlsalioLookup
{
    [Authorize]
    public class AlsalioLookup<T, TQuery> : ComponentBase
    {
        private AlsalioTableHeaderparams _lookupTableHeaderParams;
        private AlsalioTableParameters<AlsalioLookupItem<T>, TQuery> _lookupTableParameters;
        private AlsalioTable<AlsalioLookupItem<T>, TQuery> _alsalioTableRef;

        [Parameter] public AlsalioLookupParams<T> Parameters { get; set; } = new AlsalioLookupParams<T>();
        [Parameter] public Func<Task<bool>> OnSelectionConfirm { get; set; }
        [Parameter] public Func<TableState, TQuery, Task<TableData<AlsalioLookupItem<T>>>> ServerDataApiAsync { get; set; }

        [Parameter] [Category(CategoryTypes.Table.Rows)] public RenderFragment<AlsalioLookupItem<T>> LookupItemTemplate { get; set; }
        [Parameter] [Category(CategoryTypes.Table.Header)] public RenderFragment LookupItemHeaderTemplate { get; set; }

        [Parameter] public EventCallback<string> OnLookupSearch { get; set; }
        [Parameter] public EventCallback OnLookupClose { get; set; }
        [Parameter] public TQuery QueryParams { get; set; }

        /// <summary>
        /// Builds the table configuration once, at initialization. Later parameter changes do not
        /// rebuild it. The data loader is the GetLookupDataAsync wrapper, though, so a replaced
        /// ServerDataApiAsync is still picked up.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _lookupTableHeaderParams = new AlsalioTableHeaderparams
            {
                IsSearchEnabled = true,
                IsToolBarEnabled = true
            };

            // The nested Data, Styles and Action blocks use member initializers without new. They
            // set properties on the sub-objects that AlsalioTableParameters already holds, rather
            // than replacing those sub-objects.
            _lookupTableParameters = new AlsalioTableParameters<AlsalioLookupItem<T>, TQuery>
            {
                Hover = false,
                IsRowSelectable = false,
                FixedTableFooter = true,
                MaxHeight = 400,
                Data =
                {
                    ServerDataApiAsync = GetLookupDataAsync
                },
                Styles =
                {
                    TableItemStyle = "box-shadow: none"
                },
                Action =
                {
                    OnRowClick = OnLookupItemClick
                }
            };
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Matches rows by Index, not by reference, so rows loaded fresh from the server still map
        /// to Parameters.Items. Example: Items hold Index 0, 1 and 2, all unselected. Clicking the
        /// row with Index 1 flips Items[1].IsSelected to true, and a second click flips it back.
        /// The clicked row's Index must exist in Items.
        /// </summary>
        private void OnLookupItemClick(TableRowClickEventArgs<AlsalioLookupItem<T>> args)
        {
            if (args is null) return;
            // With an empty Items list, clicks are ignored.
            if (Parameters.Items.Count > 0)
            {
                AlsalioLookupItem<T> alsalioLookupItem = Parameters.Items.FirstOrDefault(it => it.Index == args.Item.Index);
                Parameters.Items[Parameters.Items.IndexOf(alsalioLookupItem)].IsSelected = !alsalioLookupItem.IsSelected;
            }
        }

        private void SearchStringChanged(string searchString)
        {
            OnLookupSearch.InvokeAsync(searchString);
        }

        /// <summary>
        /// Reads ServerDataApiAsync at call time and passes the table's state and query through
        /// unchanged. ServerDataApiAsync must be set before the table requests data.
        /// </summary>
        private async Task<TableData<AlsalioLookupItem<T>>> GetLookupDataAsync(TableState state, TQuery queryDto) =>
            await ServerDataApiAsync?.Invoke(state, queryDto);

        public void CloseLookup()
        {
            OnLookupClose.InvokeAsync();
        }

        /// <summary>
        /// Yields false when no OnSelectionConfirm handler is set. Otherwise it awaits the handler
        /// and returns its result to the process button.
        /// </summary>
        public async Task<bool> OnConfirm() => OnSelectionConfirm != null && await OnSelectionConfirm.Invoke();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCard>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<MudCardHeader>(2);
                cardBuilder.AddAttribute(3, "CardHeaderContent", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenComponent<MudText>(4);
                    headerBuilder.AddAttribute(5, "Typo", Typo.h6);
                    headerBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(7, Parameters.Title)));
                    headerBuilder.CloseComponent();
                }));
                cardBuilder.AddAttribute(8, "CardHeaderActions", (RenderFragment)(actionsBuilder =>
                {
                    actionsBuilder.OpenComponent<MudTooltip>(9);
                    actionsBuilder.AddAttribute(10, "Text", "Close Lookup");
                    actionsBuilder.AddAttribute(11, "OnClick", new Func<Action>(() => CloseLookup));
                    actionsBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(tooltipBuilder =>
                    {
                        tooltipBuilder.OpenComponent<MudIconButton>(13);
                        tooltipBuilder.AddAttribute(14, "Icon", Icons.Material.Filled.Close);
                        // The close icon calls CloseLookup, which fires OnLookupClose without
                        // awaiting it.
                        tooltipBuilder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(CloseLookup)));
                        tooltipBuilder.AddAttribute(16, "Color", Color.Default);
                        tooltipBuilder.CloseComponent();
                    }));
                    actionsBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();

                cardBuilder.OpenComponent<MudCardContent>(17);
                cardBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<AlsalioTable<AlsalioLookupItem<T>, TQuery>>(19);
                    contentBuilder.AddAttribute(20, "TableHeaderParams", _lookupTableHeaderParams);
                    contentBuilder.AddAttribute(21, "TableParameters", _lookupTableParameters);
                    contentBuilder.AddAttribute(22, "QueryDto", QueryParams);
                    // Each search-text change from the table is relayed to the parent through
                    // OnLookupSearch.
                    contentBuilder.AddAttribute(23, "SearchStringChanged", EventCallback.Factory.Create<string>(this, new Action<string>(SearchStringChanged)));
                    contentBuilder.AddAttribute(24, "AlsalioTableRowTemplate", LookupItemTemplate);
                    contentBuilder.AddAttribute(25, "AlsalioTableHeaderContentTemplate", LookupItemHeaderTemplate);
                    contentBuilder.AddComponentReferenceCapture(26, value => _alsalioTableRef = (AlsalioTable<AlsalioLookupItem<T>, TQuery>)value);
                    contentBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();

                cardBuilder.OpenComponent<MudCardActions>(27);
                cardBuilder.AddAttribute(28, "ChildContent", (RenderFragment)(cardActionsBuilder =>
                {
                    cardActionsBuilder.OpenElement(29, "div");
                    cardActionsBuilder.AddAttribute(30, "class", "pa-2 mb-2");
                    // Receives OnConfirm as its click handler, along with fixed button text and
                    // success text.
                    cardActionsBuilder.OpenComponent<AlsalioProcessButton>(31);
                    cardActionsBuilder.AddAttribute(32, "ExceptionDetail", false);
                    cardActionsBuilder.AddAttribute(33, "Text", "Add Users");
                    cardActionsBuilder.AddAttribute(34, "Color", Color.Primary);
                    cardActionsBuilder.AddAttribute(35, "OnClick", new Func<Task<bool>>(OnConfirm));
                    cardActionsBuilder.AddAttribute(36, "Success", "Saved successfully");
                    cardActionsBuilder.CloseComponent();
                    cardActionsBuilder.CloseElement();
                }));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// One selectable lookup row. Index is the key OnLookupItemClick uses to find the row in
    /// Parameters.Items, and IsSelected is the flag it toggles.
    /// </summary>
    public class AlsalioLookupItem<T>
    {
        public int Index { get; set; }
        public bool IsSelected { get; set; }
        public T Item { get; set; }
    }

    public class AlsalioLookupParams<T>
    {
        public string Title { get; set; } = string.Empty;
        public string Buttonlabel { get; set; } = string.Empty;
        public bool AllowBulkSelect { get; set; } = true;
        /// <summary>
        /// Starts as an empty list, and while it stays empty, row clicks change nothing.
        /// </summary>
        public List<AlsalioLookupItem<T>> Items { get; set; } = [];
    }
}
