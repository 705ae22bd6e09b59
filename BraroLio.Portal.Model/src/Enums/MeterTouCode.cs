/*
 * Meter codes Peak to Flat valued 1 to 5; UnKnown is 0, the default.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum MeterTouCode
    {
        UnKnown = default,
        Peak = 1,
        OffPeak = 2,
        Shoulder = 3,
        Controlled = 4,
        Flat = 5,
    }
}
