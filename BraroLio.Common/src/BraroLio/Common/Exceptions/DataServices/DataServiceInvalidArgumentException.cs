/*
 * Exception type for invalid arguments passed to data services, carrying a message.
 */
using System;

namespace BraroLio.Common.Exceptions.DataServices
{
    public class DataServiceInvalidArgumentException : Exception
    {
        public DataServiceInvalidArgumentException(string msg) : base(msg)
        {
        }
    }
}
