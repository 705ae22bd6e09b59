/*
 * Exception type that carries only a message, with no extra data.
 */
using Microsoft.AspNetCore.Http;
using System;

namespace BraroLio.Common.Exceptions
{
    public class AlsalioUIException:Exception
    {
        public AlsalioUIException(string msg) : base(msg) { }
    }
}
