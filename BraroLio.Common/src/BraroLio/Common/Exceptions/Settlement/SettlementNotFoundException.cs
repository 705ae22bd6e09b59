/*
 * Settlement lookup exception whose message prefixes the details with a fixed not-found text.
 */
using System;

namespace BraroLio.Common.Exceptions.Settlement;

public class SettlementNotFoundException : Exception
{
    public SettlementNotFoundException(string message) : base(
        "Settlement exception not found. details :" +
        message)
    {
    }
}
