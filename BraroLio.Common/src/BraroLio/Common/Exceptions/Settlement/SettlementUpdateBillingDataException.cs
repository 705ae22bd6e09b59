/*
 * Exception type for settlement billing data update failures, carrying a message.
 */
using System;

namespace BraroLio.Common.Exceptions.Settlement;

public class SettlementUpdateBillingDataException : Exception
{
    public SettlementUpdateBillingDataException(string message) : base(message)
    {
    }
}
