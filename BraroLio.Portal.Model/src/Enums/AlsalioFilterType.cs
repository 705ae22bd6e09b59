/*
 * Names the kinds of filter control, folding many alias names onto ten values from Radio at 0 to
 * PassWord at 9.
 */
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
        TextOneLine = Input,
        Text = Input,
        TextField = Input,
        Textbox = Input,
        String = Input,
        AlsalioTextInput = Input,
        Search = Input,
        InputSearch = Input,
        KeySearch = Input,
        /// <summary>
        /// Select is 2 because an implicit value is one past the member just above, here KeySearch
        /// at 1; giving an alias a new value would shift every later member.
        /// </summary>
        Select,
        SingleSelect = Select,
        Dropdown = Select,
        SingleSelectionDropdown = Select,
        Selector = Select,
        MultiSelect,
        DateTime,
        Date = DateTime,
        DateRange,
        DateRangePicker = DateRange,
        MultiSelectAutoComplete,
        MultiAutoComplete = MultiSelectAutoComplete,
        AutoComplete = MultiSelectAutoComplete,
        AutocompleteList = MultiSelectAutoComplete,
        ComboTags = MultiSelectAutoComplete,
        InputDropdown = MultiSelectAutoComplete,
        Number,
        NumberRange = Number,
        DigitRange = Number,
        Custom,
        PassWord,
    }
}
