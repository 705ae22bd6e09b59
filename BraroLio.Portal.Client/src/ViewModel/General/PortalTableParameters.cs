/*
 * Configures a paged table of T rows: page size choices, a style string, a loader given the table
 * state plus a TQ query object, and an optional synchronous row-click handler.
 */
using MudBlazor;

namespace BraroLio.Portal.Client.ViewModel.General;

public class PortalTableParameters<T, TQ>
{
    public int[] PageSizeOption { get; set; } = { 10, 20, 50, 100 };
    public string Style { get; set; } = string.Empty;

    public Func<TableState, TQ, Task<TableData<T>>> ServerDataApiAsync { get; set; }

    public Action<TableRowClickEventArgs<T>>? OnRowClick { get; set; }
}
