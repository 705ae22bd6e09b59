/*
 * Signals an access-denied failure carrying a reason code; ExceptionHelper maps it to 403
 * Forbidden.
 */
using Common.Enums;
using Common.Exceptions.Base;
using Common.Helpers;
using Common.Interface;
using Common.Models;

namespace Common.Exceptions;

public class AlsalioAccessDeniedException : VelraniaPortalException, ICustomException
{
    public readonly eAccessDeniedReason Reason;

    public AlsalioAccessDeniedException(eAccessDeniedReason reason, IExceptionContext exceptionContext)
        : base(exceptionContext, reason.Message(typeof(eAccessDeniedReason)))
    {
        Reason = reason;
    }
    public AlsalioAccessDeniedException() : base(new ExceptionContext(), eAccessDeniedReason.AccessDenied.ToString()){ }

    public bool IsPublic { get; } = true;
}
