using FluentValidation.Results;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;

namespace BraroLio.Settlements.FrontEnd.Helpers;

public static class ErrorHandlingExtensions
{
    /// <summary>
    /// Displays a snackBar notification with the given message and severity.
    /// </summary>
    /// <param name="snackbar">mud ISnackbar to show the message</param>
    /// <param name="message">message to be displayed</param>
    /// <param name="type">Type of the message</param>
    /// <param name="position">positioned of the Snackbar.</param>
    public static void ShowSnackBar(this ISnackbar snackbar, string message, Severity type, string position = Defaults.Classes.Position.TopCenter)
    {
        if (snackbar != null)
        {
            // Clearing first means a new message replaces any shown one instead of stacking.
            snackbar.Clear();

            // Sets the position on the shared snackbar configuration, so it also applies to later
            // messages.
            snackbar.Configuration.PositionClass = position;

            // Severities outside these cases add nothing. Success and the rest currently make the
            // same Add call.
            switch (type)
            {
                case Severity.Success:
                    snackbar.Add(message, type, null, string.Empty);
                    break;

                case Severity.Info:
                case Severity.Warning:
                case Severity.Error:
                case Severity.Normal:
                    snackbar.Add(message, type, null, string.Empty);
                    break;
            }
        }
    }

    /// <summary>
    /// Adds a style attribute and content, then closes an element. It opens none, so the caller
    /// must have an element open.
    /// </summary>
    public static RenderFragment SuccessSnackBar(string message) => builder =>
    {
        builder.AddAttribute(1, "style", new Dictionary<string, object>
        {
            { "background-color", "palegreen" },
            { "color", "#333333" }
        });
        builder.AddContent(2, message);
        builder.CloseElement();
    };

    /// <summary>
    /// Displays a snackBar error message.
    /// </summary>
    /// <param name="snackbar">mud ISnackbar to show the message</param>
    /// <param name="message">snackbar text</param>
    /// <param name="position">Position to show the message (TopLeft/TopCenter/TopRight/BottomCenter/BottomLeft/BottomRight)</param>
    public static void ShowSnackBarError(this ISnackbar snackbar, string message, string position = Defaults.Classes.Position.TopCenter)
    {
        ShowSnackBar(snackbar, message, Severity.Error, position);
    }

    /// <summary>
    /// Displays a snackBar success message.
    /// </summary>
    /// <param name="snackbar">mud ISnackbar to show the message</param>
    /// <param name="message">snackbar text</param>
    /// <param name="position">Position to show the message (TopLeft/TopCenter/TopRight/BottomCenter/BottomLeft/BottomRight)</param>
    public static void ShowSnackBarSuccess(this ISnackbar snackbar, string message, string position = Defaults.Classes.Position.TopCenter)
    {
        // These settings persist on the shared configuration after this call: one snackbar at a
        // time, 60 seconds visible, with a close icon.
        snackbar.Configuration.MaxDisplayedSnackbars = 1;
        snackbar.Configuration.VisibleStateDuration = 60000;
        snackbar.Configuration.ShowCloseIcon = true;
        ShowSnackBar(snackbar, message, Severity.Success, position);
    }

    /// <summary>
    /// Displays a snackBar notification with the given validation and severity.
    /// </summary>
    /// <param name="snackbar">mud ISnackbar to show the message</param>
    /// <param name="validation">ValidationResult to be displayed</param>
    /// <param name="type">Type of the message</param>
    /// <param name="position">positioned of the Snackbar.</param>
    public static void ShowSnackBar(this ISnackbar snackbar, ValidationResult validation, Severity type, string position = Defaults.Classes.Position.TopCenter)
    {
        // Shows every error message, joined by newlines. The validation argument must not be null
        // here.
        ShowSnackBar(snackbar, validation.GetMessage(true), type, position);
    }

    /// <summary>
    /// Displays a snackBar error message.
    /// </summary>
    /// <param name="snackbar">mud ISnackbar to show the message</param>
    /// <param name="validation">ValidationResult to be displayed</param>
    /// <param name="position">Position to show the message (TopLeft/TopCenter/TopRight/BottomCenter/BottomLeft/BottomRight)</param>
    public static void ShowSnackBarError(this ISnackbar snackbar, ValidationResult validation, string position = Defaults.Classes.Position.TopCenter)
    {
        ShowSnackBar(snackbar, validation.GetMessage(true), Severity.Error, position);
    }

    /// <summary>
    /// Get the first or all validation messages set in a ValidationResult.
    /// </summary>
    /// <param name="result">Validation result</param>
    /// <param name="includeAllErrors">Determines if all validation messages should be return or just the first one</param>
    /// <returns></returns>
    public static string GetMessage(this ValidationResult result, bool includeAllErrors = false)
    {
        // A null result, a null error list or an empty error list all give an empty string.
        if ((result != null) && result.Errors != null && result.Errors.Count > 0)
        {
            List<string> errors = result.Errors.Select(er => er.ErrorMessage).ToList();

            if (includeAllErrors)
                return string.Join("\n", errors);
            // With includeAllErrors false, only the first error's message is returned.
            return errors.FirstOrDefault<string>();
        }
        return string.Empty;
    }
}
