using MudBlazor;

namespace BraroLio.Portal.Client.Components.UI.AlsalioTable
{
    /// <summary>
    /// Tiny change in MudBlazor MudTable that simplifies its configuration look
    /// through a common AlsalioTableParameters parameter and also manages isBusy flag through common name _tableLoading
    /// instead of the auto generated name systems
    /// </summary>
    /// <typeparam name="T">Type of the Data that the table displays and interacts with</typeparam>
    /// <typeparam name="TQ">Type of the Query object that the table passes to the backend service</typeparam>
    public class AlsalioTableParameters<T, TQ>
    {

        public bool EnableSearch { get; set; } = true;
        public bool Hover { get; set; } = true;
        public bool IsRowSelectable { get; set; } = true;
        public bool EnableExport { get; set; } = true;
        /// <summary>
        /// Styles is a field, not a property. Both its GridPadding and its TableItemStyle are read
        /// by the table markup.
        /// </summary>
        public PortalTableStyles Styles = new PortalTableStyles();
        public PortalTableActions<T> Action { get; set; } = new PortalTableActions<T>();
        public PortalTableData<T, TQ> Data { get; set; } = new PortalTableData<T, TQ>();
        /// <summary>
        /// The value is used as a pixel height only when FixedTableFooter is true.
        /// </summary>
        public int? MaxHeight { get; set; }
        public bool FixedTableFooter { get; set; }
        public bool CanCancelEdit { get; set; }
        public bool IsReadOnly { get; set; }
    }

    public class PortalTableData<T, TQ>
    {
        /// <summary>
        /// These values are passed to MudTablePager as its page size choices. Each instance gets
        /// its own array.
        /// </summary>
        public int[] PageSizeOption = { 10, 20, 50, 100 };
        /// <summary>
        /// When this is left null, the table shows no rows and displays the no-results warning.
        /// </summary>
        public Func<TableState, TQ, Task<TableData<T>>>? ServerDataApiAsync { get; set; }
    }

    public class PortalTableActions<T>
    {
        /// <summary>
        /// A null OnRowClick is replaced by a no-op in the markup. The row edit callbacks are
        /// passed to MudTable as they are.
        /// </summary>
        public Action<TableRowClickEventArgs<T>> OnRowClick { get; set; }
        public Action<object> RowEditPreview { get; set; }
        public Action<object> RowEditCancel { get; set; }
        public Action<object> RowEditCommit { get; set; }
    }
}
