/*
 * Offers an autocomplete over items of type T, with data, search delegate, display-name delegate
 * and styling supplied by the parent. A pick by the user, or an automatic pick when the parent
 * passes exactly one item and no value, is stored in Value and reported through
 * AutocompleteValueChanged.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public partial class AlsalioAutoComplete<T> : ComponentBase
    {
        [Parameter]
        public T[] DataList { get; set; } = Array.Empty<T>();

        [Parameter]
        public string Label { get; set; } = string.Empty;

        [Parameter]
        public Func<string, Task<IEnumerable<T>>> SearchFunc { get; set; }

        [Parameter]
        public string RequiredErrorMessage { get; set; } = string.Empty;

        [Parameter]
        public EventCallback<T> AutocompleteValueChanged { get; set; }

        [Parameter]
        public T Value { get; set; }

        [Parameter]
        public Func<T, string> ItemName { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public Color ProgressIndicatorColor { get; set; } = MudBlazor.Color.Primary;

        [Parameter]
        public bool Required { get; set; } = false;

        [Parameter]
        public string BackgroundColor { get; set; } = "#FFFFFF";

        [Parameter]
        public bool ShowProgressIndicator { get; set; } = false;

        /// <summary>
        /// Stores the pick and notifies the parent; the callback task is not awaited, so this
        /// returns before the parent handles it.
        /// </summary>
        public void CustomerChanged(T item)
        {
            this.Value = item;
            this.AutocompleteValueChanged.InvokeAsync(item);
        }

        protected override void OnParametersSet()
        {
            // Runs on every parameter update, but only while Value is null, so a one-item list is
            // selected and reported once.
            if (DataList?.Length == 1 && Value == null)
            {
                Value = DataList[0];
                AutocompleteValueChanged.InvokeAsync(Value);
            }
        }
    }
}
