/*
 * Joins a validation result's error messages with newlines, or returns an empty string for a null
 * result or no errors.
 */
using FluentValidation.Results;
using System.Linq;

namespace BraroLio.Common.Extensions;

public static class FluentValidationExtensions
{
    public static string GetErrorMessage(this ValidationResult result)
        => result?.Errors is { Count: not 0 }
            ? string.Join("\n", result.Errors.Select(x => x.ErrorMessage).ToList())
            : string.Empty;
}
