/*
 * Renders a MudSelect dropdown of plain strings with two-way binding through Value and
 * ValueChanged. OnParametersSet runs before each render. When the list has zero or one entry, it
 * locks the select as read-only and sets Value to that entry, or to null when the list is empty,
 * so there is nothing to choose. It also turns WidthInChars into a rem max-width capped at 200.
 * BuildRenderTree passes these values to the MudSelect and adds one MudSelectItem per string, in
 * list order.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public class AlsalioSelectSimpleStringList : ComponentBase
    {
        [Parameter]
        public List<string> Items { get; set; } = new();

        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public int WidthInChars { get; set; } = 50;

        [Parameter]
        public int MarginTop { get; set; } = 2;

        [Parameter]
        [EditorRequired]
        public string Label { get; set; } = string.Empty;

        /// <summary>
        /// Used until OnParametersSet computes a width from WidthInChars.
        /// </summary>
        private string _maxWidth = "50rem;";

        private bool _readOnly;

        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // there's only one, or nothing, just select it
            if (Items.Count <= 1)
            {
                _readOnly = true;
                Value = Items.FirstOrDefault();
            }
            else
            {
                _readOnly = false;
            }

            // A WidthInChars of 1 or less keeps the current width. For example, 300 is capped to
            // "200rem;" and 30 gives "30rem;".
            if (WidthInChars > 1)
            {
                var maxWitdth = Math.Min(WidthInChars,200);
                _maxWidth = $"{maxWitdth}rem;";
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // <MudSelect T="string" Margin="Margin.Dense" Label="@Label" Variant="Variant.Outlined" Class="mt-@MarginTop" FullWidth="false" Style="..." @bind-Value="Value" ReadOnly="_readOnly">
            {
                __builder.OpenComponent<MudSelect<string>>(0);
                __builder.AddComponentParameter(1, "Margin", Margin.Dense);
                __builder.AddComponentParameter(2, "Label", Label);
                __builder.AddComponentParameter(3, "Variant", Variant.Outlined);
                __builder.AddComponentParameter(4, "Class", $"mt-{MarginTop}");
                __builder.AddComponentParameter(5, "FullWidth", false);
                __builder.AddComponentParameter(6, "Style", "max-width:" + _maxWidth + "; background-color: white");
                // Wraps the parent's callback so a new selection reaches the parent's bound
                // variable. This component does not store the new value itself.
                __builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
                // This is the value as left by OnParametersSet, so a single-entry list always
                // shows that entry.
                __builder.AddComponentParameter(8, "Value", Value);
                __builder.AddComponentParameter(9, "ReadOnly", _readOnly);
                __builder.AddAttribute(10, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    // Each option's Value is the string itself, so the selected item is reported
                    // back by its text.
                    foreach (var item in Items)
                    {
                        // <MudSelectItem Value="@item" />
                        {
                            __builder2.OpenComponent<MudSelectItem<string>>(11);
                            __builder2.AddComponentParameter(12, "Value", item);
                            __builder2.CloseComponent();
                        }
                    }
                }));
                __builder.CloseComponent();
            }
        }
    }
}
