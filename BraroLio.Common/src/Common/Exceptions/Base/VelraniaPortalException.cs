/*
 * Portal exception base holding an optional context, which ExceptionHelper refreshes from the
 * request when mapping errors.
 */
using Common.Helpers;
using Common.Interface;

namespace Common.Exceptions.Base
{
    public partial class VelraniaPortalException : Exception
    {
        public IExceptionContext? _exceptionContext { get; set; }
        public Exception? _exception { get; }
    }
}
