/*
 * Builds the message "Invalid Reference {reference} for {Entity}", dropping the entity part when
 * no context or entity is given; GetError maps it to 500.
 */
using Common.Exceptions.Base;
using Common.Interface;

namespace Common.Exceptions;

public class AlsalioInvalidFileException(string reference, IExceptionContext? exceptionContext = null) : VelraniaPortalException($"Invalid Reference {reference} {(exceptionContext != null && exceptionContext.Entity != null ? $"for {exceptionContext?.Entity}" : "")}", exceptionContext), ICustomException
{
    public bool IsPublic { get; } = true;
}
