/*
 * Collects what a generic grid page needs for rows of type T. That includes page size choices and
 * extra row buttons. The data source is either a server callback, fed the table state and the
 * active filters, or client-side items. Optional callbacks, each with a caption, cover create,
 * detail, delete, export, two custom buttons and row clicks.
 */
using MudBlazor;

namespace BraroLio.Portal.Client.ViewModel.General;

public class AlsalioGridPageParameters<T>
{
    public int[] PageSizeOption { get; set; } = { 10, 20, 50, 100 };
    public List<AlsalioButtonParameter<T>> ButtonParameters { get; set; } = new();

    public Func<TableState, List<AlsalioGridPageFilterItemViewModel>, Task<TableData<T>>>? ServerDataApiAsync { get; set; }
    public AlsalioGridPageClientSideParameters<T>? ClientSideParameter { get; set; }

    public Func<T, Task>? CreateAsync { get; set; }
    public string CreateButtonText { get; set; } = "Create";

    public Func<T, Task>? DetailAsync { get; set; }
    public string DetailButtonText { get; set; } = "Detail";

    public Func<T, Task>? DeleteAsync { get; set; }
    public string DeleteButtonText { get; set; } = "Delete";

    /// <summary>
    /// Export receives the current filter items rather than a single row.
    /// </summary>
    public Func<List<AlsalioGridPageFilterItemViewModel>, Task>? ExportAsync { get; set; }
    public string ExportButtonText { get; set; } = "Export";

    public Func<T,Task>? CustomButton01Async { get; set; }
    public string CustomButton01Text { get; set; } = "Custom 01";

    public Func<T,Task>? CustomButton02Async { get; set; }
    public string CustomButton02Text { get; set; } = "Custom 02";

    public Func<T,Task>? OnRowClick { get; set; }
    /// <summary>
    /// Empty by default.
    /// </summary>
    public string InitialSearchString { get; set; } = string.Empty;
}
