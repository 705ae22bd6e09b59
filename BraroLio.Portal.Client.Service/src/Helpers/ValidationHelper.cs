using FluentValidation;
using FluentValidation.Results;

namespace BraroLio.Portal.Client.Service.Helpers;

/// <summary>
/// Client-side DTO validation, run before a request is sent so an invalid DTO never reaches the
/// server.
/// </summary>
public static class ValidationHelper
{
    /// <summary>
    /// Throws a ValidationException carrying every failed rule unless throwOnError is false, in
    /// which case the caller reads the returned result.
    /// </summary>
    public static async Task<ValidationResult> ValidateDto<T>(this T dto, IValidator<T> validator, bool throwOnError = true)
    {
        var result = await validator.ValidateAsync(dto);
        if (!result.IsValid && throwOnError)
            throw new ValidationException(result.Errors);
        return result;
    }
}
