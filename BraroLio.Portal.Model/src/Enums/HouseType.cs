/*
 * House types 0 to 3 whose Description texts match their member names; Residential (0) is the
 * default.
 */
using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums
{
    public enum HouseType
    {
        [Description("Residential")] Residential = 0,
        [Description("Business")] Business,
        [Description("Factory")] Factory,
        [Description("Generator")] Generator
    }
}
