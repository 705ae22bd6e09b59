/*
 * Exception type raised when level 3 data is not found, carrying a message.
 */
using System;

namespace BraroLio.Common.Exceptions.SettlementExceptions;

public class AlsalioLvl3DataNotFoundException : Exception
{
    public AlsalioLvl3DataNotFoundException(string message) : base(message)
    {
    }
}
