/*
 * Meter kinds 0 to 3 with display Descriptions; Basic is 0, so an unset meter type shows as "Basic
 * Meter".
 */
using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums
{
    public enum MeterType
    {
        [Description("Basic Meter")]
        Basic = default,
        [Description("Interval Meter")] Interval,
        [Description("Smart Meter")] Smart,
        [Description("Unmetered")] Unmetered
    }
}
