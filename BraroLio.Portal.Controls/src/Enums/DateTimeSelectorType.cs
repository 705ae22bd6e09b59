/*
 * Chooses between the default date-time selector and a meter data variant.
 */
namespace BraroLio.Portal.Controls.Enums;

public enum DateTimeSelectorType
{
    Default, MeterData
}
