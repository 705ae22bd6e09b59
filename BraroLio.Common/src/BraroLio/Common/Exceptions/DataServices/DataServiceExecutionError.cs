/*
 * Exception type for data service execution failures, carrying a message.
 */
using System;

namespace BraroLio.Common.Exceptions.DataServices
{
    public class DataServiceExecutionError : Exception
    {
        public DataServiceExecutionError(string msg) : base(msg)
        {
        }
    }
}
