using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.ViewModels
{
    /// <summary>
    /// Describes one filter control and its grid placement; layout uses Width, SpaceAhead and
    /// BreakLine in grid units.
    /// </summary>
    public class AlsalioFilterItem
    {
        public string Label { get; set; } = string.Empty;

        /// <summary>
        /// The filter control type. 
        /// <br/>
        /// - AutoComplete = 0
        /// - TextField = 1
        /// - MultiSelect AutoComplete = 2
        /// - Selector = 3
        /// </summary>
        public AlsalioFilterType FilterType { get; set; }

        /// <summary>
        /// The callback that is invoked when a filter value has changed.
        /// </summary>
        public Func<string, Task> ValuesChanged { get; set; }

        /// <summary>
        /// Defines whether the filter control can coexist on the same grid row with another filter or not.
        /// <br/>
        /// 
        /// (Defaulted to false)
        /// </summary>
        public bool BreakLine { get; set; }
        
        /// <summary>
        /// The width (length) of the filter control.
        /// <br/>
        /// 
        /// (Defaulted to 3 GridUnits)
        /// </summary>
        public int Width { get; set; } = 3;

        /// <summary>
        /// Emptiable Grid space in GridUnits between the specific filter control and the previous control.
        /// <br/>
        /// 
        /// (Defaulted to no emptiable spaces)
        /// </summary>
        public int SpaceAhead { get; set; }

        /// <summary>
        /// Only used when the <see cref="AlsalioFilterType"/> is <see cref="AlsalioFilterType.Selector"/>.
        /// <br/>
        /// A list of <see cref="KeyValuePair{TKey, TValue}"/> which represents a list of dropdown options and support
        /// custom key IDs.
        /// </summary>
        public List<KeyValuePair<string, string>> DataWithKeyList { get; set; }

        /// <summary>
        /// The actual <see cref="AlsalioFilter"/> control.
        /// </summary>
        public AlsalioFilter Ref { get; set; }

        /// <summary>
        /// A list of strings for the dropdown for text-field-based filter controls.
        /// <br/>
        /// 
        /// (Defaulted to an empty list)
        /// </summary>
        public List<string> DataList { get; set; } = new();

        /// <summary>
        /// A custom <see cref="CustomTemplate"/> for the dropdown for <see cref="AlsalioFilterType.AutoComplete"/> filter
        /// control.
        /// </summary>
        public RenderFragment CustomTemplate { get; set; }

        /// <summary>
        /// A custom CSS template for the <see cref="AlsalioFilter"/> control.
        /// </summary>
        public string GridStyle { get; set; } = string.Empty;

        /// <summary>
        /// A custom function that is invoked when the user searches within a filter control (such as when typing
        /// something within the text field text box when the filter is set to
        /// <see cref="AlsalioFilterType.MultiSelectAutoComplete"/> type.
        /// </summary>
        public Func<string, Task<IEnumerable<string>>> SearchMethod { get; set; }
    }
}
