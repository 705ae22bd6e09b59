/*
 * Asks the user to confirm a delete, create, update or form reset by opening the shared
 * AlsalioDialog through MudBlazor's dialog service and turning its outcome into a bool. Each
 * public helper builds its parameters and a title, then hands off to ShowConfirmDialog, which
 * shows the dialog and waits for it to close.
 */
using BraroLio.Portal.Controls.Dialogs;
using MudBlazor;

namespace BraroLio.Portal.Controls.Extensions;

/// <summary>
/// Helper extension for standard layouts
/// </summary>
public static class DialogExtensions
{

    /// <summary>
    /// Each confirm helper only changes the wording, button text and colour shown by the shared
    /// AlsalioDialog. Its parameter names must match AlsalioDialog's parameters.
    /// </summary>
    public static async Task<bool> ConfirmDelete(this IDialogService service)
    {
        var parameters = new DialogParameters { { "ContentText", "Do you really want to delete this record? This process cannot be undone." }, { "ButtonText", "Delete" }, { "Color", Color.Error } };
        return await ShowConfirmDialog(service, parameters, "Confirm Delete");
    }

    public static async Task<bool> ConfirmCreate(this IDialogService service)
    {
        var parameters = new DialogParameters { { "ContentText", "Do you really want to create this record?" }, { "ButtonText", "Proceed" }, { "Color", Color.Primary } };
        return await ShowConfirmDialog(service, parameters, "Confirm Create");
    }

    public static async Task<bool> ConfirmUpdate(this IDialogService service)
    {
        var parameters = new DialogParameters { { "ContentText", "Are you sure you want to update this record?" }, { "ButtonText", "Proceed" }, { "Color", Color.Primary } };
        return await ShowConfirmDialog(service, parameters, "Confirm Update");
    }

    public static async Task<bool> ConfirmClearForm(this IDialogService service)
    {
        var parameters = new DialogParameters { { "ContentText", "Do you really want to reset the form ?" }, { "ButtonText", "Reset" }, { "Color", Color.Info } };
        return await ShowConfirmDialog(service, parameters, "Confirm Reset");
    }

    // check the result of the dialog
    private static async Task<bool> ShowConfirmDialog( IDialogService service, DialogParameters parameters, string title)
    {
        // CloseButton adds a close control to the dialog header, and MaxWidth.ExtraSmall keeps the
        // short question in a narrow dialog.
        var options = new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.ExtraSmall };
        var dialog = await service?.ShowAsync<AlsalioDialog>(title, parameters, options);
        // Result completes only when the user closes the dialog, so the helper's task stays
        // pending until then.
        var result = await dialog.Result;
        // The pattern accepts only a boxed boolean true, so a cancel with no data, false or a
        // non-bool value all give false.
        return result.Data is true;
    }
}
