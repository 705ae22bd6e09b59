/*
 * Runs a delegate and reports success instead of throwing. On failure the result stays default and
 * the caught exception comes back through the out parameter.
 */
using System;

namespace BraroLio.Common.Extensions
{
    public static class GuardExtension
    {
        public static bool TryExec<T>(Func<T> func, out T result, out Exception exception)
        {

            result = default;
            exception = null;

            try
            {
                result = func();
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            return false;
        }
    }
}
