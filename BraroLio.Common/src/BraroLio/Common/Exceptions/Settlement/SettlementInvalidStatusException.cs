/*
 * Settlement exception whose message wraps the given id and details in a fixed sentence.
 */
using System;

namespace BraroLio.Common.Exceptions.Settlement;

public class SettlementInvalidStatusException : Exception
{
    public SettlementInvalidStatusException(int exceptionId, string message) : base(
        $"Exception {exceptionId} is in invalid status: details:{message}")
    {
    }
}
