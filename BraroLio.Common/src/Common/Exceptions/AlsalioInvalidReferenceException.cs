using Common.Exceptions.Base;
using Common.Interface;

namespace Common.Exceptions;

/// <summary>
/// Same message rule as AlsalioInvalidFileException; GetError maps this type to 400 Invalid
/// Reference.
/// </summary>
public class AlsalioInvalidReferenceException(string reference, IExceptionContext? exceptionContext = null) : VelraniaPortalException($"Invalid Reference {reference} {(exceptionContext != null && exceptionContext.Entity != null ? $"for {exceptionContext?.Entity}" : "")}", exceptionContext), ICustomException
{
    public bool IsPublic { get; } = true;
}
