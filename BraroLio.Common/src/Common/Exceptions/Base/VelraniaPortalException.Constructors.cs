/*
 * Builds the exception from a message and an optional exception context, accepting the two
 * arguments in either order.
 */
using Common.Interface;

namespace Common.Exceptions.Base
{
    public partial class VelraniaPortalException
    {
        public VelraniaPortalException(IExceptionContext? context, string? message) : base(message)
        {
            _exceptionContext = context;
        }

        /// <summary>
        /// Takes the same arguments in swapped order and forwards to the constructor above, so the
        /// context is stored in one place only.
        /// </summary>
        public VelraniaPortalException(string? message, IExceptionContext? context) : this(context, message)
        {
        }
    }
}
