using FluentValidation.Results;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace BraroLio.Portal.Client.Extensions;

/// <summary>
/// Provides extension methods for handling errors and displaying notifications in Blazor components,
/// particularly using MudBlazor's Snackbar.
/// </summary>
public static class ErrorHandlingExtensions
{
    /// <summary>
    /// Shows or displays a <see cref="Snackbar"/> with the provided message and type (<see cref="Severity"/>).
    /// </summary>
    /// <param name="snackbar"><see cref="MudBlazor.ISnackbar"/></param>
    /// <param name="message">Message to display.</param>
    /// <param name="type"><see cref="Severity"/> type; an error when not given.</param>
    /// <param name="position">The snackbar position. By default, the snackbar will be positioned at the top center.</param>
    public static void ShowSnackBar(this ISnackbar snackbar, string message, Severity type = Severity.Error,
        string position = "mud-snackbar-location-top-center")
    {
        // A null snackbar is silently ignored, so no message is shown.
        if (snackbar != null)
        {
            // Set the position (refer MudBlazor.PositionClass for details)
            snackbar.Clear();
            // The position is a CSS class name, and it is set on the shared configuration, so it
            // also applies to later snackbars.
            snackbar.Configuration.PositionClass = position;
        
            // Every listed severity is added the same way; a severity not in the list shows
            // nothing.
            switch (type)
            {
                case Severity.Error:
                    snackbar.Add(message, type);
                    break;
                case Severity.Info:
                case Severity.Normal:
                case Severity.Success:
                case Severity.Warning:
                    snackbar.Add(message, type);
                    break;
            }
        }
    }
    
    /// <summary>
    /// This fragment opens a styled element, adds the message to it and closes it again.
    /// </summary>
    public static RenderFragment SuccessSnackBar(string message) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "background-color: palegreen; color: #333333");
        builder.AddContent(2, message);
        builder.CloseElement();
    };

    /// <summary>
    /// Shows a SnackBar with Error severity.
    /// </summary>
    /// <param name="snackbar">The MudBlazor ISnackbar instance.</param>
    /// <param name="message">The error message to display.</param>
    /// <param name="position">The snackbar position. By default, the snackbar will be positioned at the top center.</param>
    public static void ShowSnackBarError(this ISnackbar snackbar, string message, string position = "mud-snackbar-location-top-center")
    {
        snackbar.ShowSnackBar(message, Severity.Error, position);
    }
    
    /// <summary>
    /// Shows a SnackBar with Success severity.
    /// </summary>
    /// <param name="snackbar">The MudBlazor ISnackbar instance.</param>
    /// <param name="message">The success message to display.</param>
    /// <param name="position">The snackbar position. By default, the snackbar will be positioned at the top center.</param>
    public static void ShowSnackBarSuccess(this ISnackbar snackbar, string message, string position = "mud-snackbar-location-top-center")
    {
        // These settings are written to the shared configuration and stay in effect for later
        // snackbars, including errors.
        snackbar.Configuration.MaxDisplayedSnackbars = 1;
        // 60000 ms keeps the success message visible for one minute unless the user closes it.
        snackbar.Configuration.VisibleStateDuration = 60000;
        snackbar.Configuration.ShowCloseIcon = true;

        snackbar.ShowSnackBar(message, Severity.Success, position);
    }

    /// <summary>
    /// Extends the ISnackbar interface to show a snackbar notification with a specified message and severity type.
    /// </summary>
    /// <param name="snackbar">The ISnackbar instance to use for showing the notification.</param>
    /// <param name="validation">The validation result to display.</param>
    /// <param name="type">The severity type of the snackbar notification.</param>
    /// <param name="position">The positioning option for the snackbar notification (e.g., top-right, bottom-left).</param>
    public static void ShowSnackBar(this ISnackbar snackbar, ValidationResult validation, Severity type,
        string position = "mud-snackbar-location-top-center")
    {
        // All validation errors are joined, one per line, into a single snackbar message.
        snackbar.ShowSnackBar(validation.GetMessage(includeAllErrors: true), type, position);
    }
    
    /// <summary>
    /// Extends the ISnackbar interface to show a snackbar error notification.
    /// </summary>
    /// <param name="snackbar">The ISnackbar instance to use for showing the error notification.</param>
    /// <param name="validation">The validation result to display.</param>
    /// <param name="position">The positioning option for the snackbar notification (e.g., top-right, bottom-left).</param>
    public static void ShowSnackBarError(this ISnackbar snackbar, ValidationResult validation, string position = "mud-snackbar-location-top-center")
    {
        snackbar.ShowSnackBar(validation.GetMessage(includeAllErrors: true), Severity.Error, position);
    }

    /// <summary>
    /// Extracts Error Message from Validation Result
    /// </summary>
    /// <param name="result">The validation result</param>
    /// <param name="includeAllErrors">Include all the errors in the validation result</param>
    /// <returns>The (first) error message</returns>
    public static string GetMessage(this ValidationResult result, bool includeAllErrors = false)
    {
        // A null result, null error list or empty error list all give an empty string.
        if (result is not { Errors: not null } || result.Errors.Count <= 0) return string.Empty;
        
        var errors = result.Errors.Select(er => er.ErrorMessage).ToList();

        // The errors are joined with "\n", so two errors "A" and "B" give "A\nB".
        return includeAllErrors ? string.Join("\n", errors) : errors.FirstOrDefault()!;
    }
}
