/*
 * Exception type for settlement participant errors, carrying a message.
 */
using System;

namespace BraroLio.Common.Exceptions.Settlement;

public class SettlementParticipantException : Exception
{
    public SettlementParticipantException(string message) : base(message)
    {
    }
}
