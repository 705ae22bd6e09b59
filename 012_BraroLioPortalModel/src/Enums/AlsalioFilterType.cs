using System;

namespace BraroLio.Portal.Model.Enums
{
    /// <summary>
    /// Radio is the default zero value.
    /// </summary>
    public enum AlsalioFilterType
    {
        Radio = default,
        Input,
        Select,
        MultiSelect,
        DateTime,
        DateRange,
        MultiSelectAutoComplete,
        Number,
        Custom
    }
}
