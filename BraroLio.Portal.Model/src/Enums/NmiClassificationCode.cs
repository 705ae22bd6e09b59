/*
 * Classification codes 0 to 2 whose Descriptions repeat their names; GENERATR is 0 and so the
 * default.
 */
using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums
{
    public enum NmiClassificationCode
    {
        [Description("GENERATR")]
        GENERATR = default,
        [Description("LARGE")]
        LARGE,
        [Description("BUSINESS")]
        BUSINESS
    }
}
