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
        Custom,
        PassWord,

        // Names the callers use for the members above.
        TextOneLine = Input,
        Text = Input,
        TextField = Input,
        Textbox = Input,
        String = Input,
        AlsalioTextInput = Input,
        Search = Input,
        InputSearch = Input,
        KeySearch = Input,
        SingleSelect = Select,
        Dropdown = Select,
        SingleSelectionDropdown = Select,
        InputDropdown = Select,
        Selector = Select,
        MultiAutoComplete = MultiSelectAutoComplete,
        AutoComplete = MultiSelectAutoComplete,
        AutocompleteList = MultiSelectAutoComplete,
        ComboTags = MultiSelectAutoComplete,
        Date = DateTime,
        DateRangePicker = DateRange,
        NumberRange = Number,
        DigitRange = Number,
    }
}
