using System;

namespace BraroLio.Portal.Client.Enums
{
    /// <summary>
    /// Alsalio Grid Filter Type
    /// </summary>
    public enum AlsalioGridFilterType
    {
        /// <summary>
        /// Radio Button
        /// </summary>
        Radio,
        /// <summary>
        /// Text Input
        /// </summary>
        Input,
        /// <summary>
        /// Select one item
        /// </summary>
        Select,
        /// <summary>
        /// Select Multiple items
        /// </summary>
        MultiSelect,
        /// <summary>
        /// Date and time picker filter.
        /// </summary>
        DateTime,
        /// <summary>
        /// Multi-select with autocomplete, for long option lists.
        /// </summary>
        MultiSelectAutoComplete,
        /// <summary>
        /// Filter content is supplied by the page rather than built by the grid.
        /// </summary>
        Custom
    }
}
