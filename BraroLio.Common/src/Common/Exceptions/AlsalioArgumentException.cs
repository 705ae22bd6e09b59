/*
 * Signals invalid arguments, but it is not an ArgumentException, so GetError maps it to the
 * generic 500 error.
 */
using Common.Exceptions.Base;
using Common.Interface;
using Common.Models;

namespace Common.Exceptions;

public class AlsalioArgumentException : VelraniaPortalException, ICustomException
{
    public AlsalioArgumentException(string message) : base(new ExceptionContext(), message)
    {
    }

    bool ICustomException.IsPublic => true;
}
