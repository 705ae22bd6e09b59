using System;

namespace BraroLio.Portal.Model.Enums;

/// <summary>
/// Implicit numbering from 0: DateTime 0 through String 3.
/// </summary>
public enum DataParameterType : int
{
    DateTime,
    Decimal,
    Integer,
    String,

    // Names the callers use for the members above.
    DATE = DateTime,
    Date = DateTime,
    DECIMAL = Decimal,
    Double = Decimal,
    NUMBER = Integer,
    Long = Integer,
    STRING = String,
}
