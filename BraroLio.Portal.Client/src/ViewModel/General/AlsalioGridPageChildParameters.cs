/*
 * Configures a child grid: its page size choices and the callback that loads one page of TChild
 * rows for a TableState.
 */
using MudBlazor;

namespace BraroLio.Portal.Client.ViewModel.General;

public class AlsalioGridPageChildParameters<TChild>
{
    public int[] PageSizeOption { get; set; } = { 10, 20, 50, 100 };

    public Func<TableState, Task<TableData<TChild>>> ServerChildDataApiAsync { get; set; }
}
