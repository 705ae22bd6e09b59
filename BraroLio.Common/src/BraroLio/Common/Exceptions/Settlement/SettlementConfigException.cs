/*
 * Exception type for settlement configuration errors, carrying a message.
 */
using System;

namespace BraroLio.Common.Exceptions.Settlement
{
    public class SettlementConfigException : Exception
    {
        public SettlementConfigException(string message) : base(message)
        {
        }
    }
}
