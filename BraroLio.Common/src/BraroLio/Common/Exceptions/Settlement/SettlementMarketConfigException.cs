/*
 * Settlement market configuration exception, built with the same message template as the
 * invalid-status one.
 */
using System;

namespace BraroLio.Common.Exceptions.Settlement;

public class SettlementMarketConfigException : Exception
{
    public SettlementMarketConfigException(int exceptionId, string message) : base(
        $"Exception {exceptionId} is in invalid status: details:{message}")
    {
    }
}
