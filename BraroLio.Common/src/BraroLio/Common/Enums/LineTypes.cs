namespace BraroLio.Common.Enums;

/// <summary>
/// Chooses whether a chart line marks the maximum or the minimum value.
/// </summary>
public enum LineTypes
{
    MaxValue,
    MinValue,

    // Names the callers use for the members above.
    Maximum = MaxValue,
    Minimum = MinValue
}
