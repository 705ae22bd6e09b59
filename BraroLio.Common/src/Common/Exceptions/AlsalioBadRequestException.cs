/*
 * Signals a bad request with a message defaulting to "Bad Request"; GetError has no case for it,
 * so it yields 500.
 */
using Common.Exceptions.Base;
using Common.Interface;

namespace Common.Exceptions;

public class AlsalioBadRequestException : VelraniaPortalException, ICustomException
{
    public AlsalioBadRequestException(string message , IExceptionContext? exceptionContext = null) 
        : base(message ?? "Bad Request", exceptionContext)
    {
    }

    public bool IsPublic { get; } = true;
}
