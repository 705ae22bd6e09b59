/*
 * Renders a captioned MudBlazor radio group from a list of options and keeps the selected value in
 * a two-way bindable parameter. BuildRenderTree emits a caption and a MudRadioGroup whose Value is
 * SelectedOption. When the user picks a radio, the group's ValueChanged callback assigns
 * SelectedOption. That property's setter stores the value and raises SelectedOptionChanged only
 * when the value differs from the stored one.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;

namespace BraroLio.Portal.Client.Components.UI.AlsalioRadioSet
{
    [Authorize]
    public class AlsalioRadioGroup<T> : ComponentBase
    {
        /// <summary>
        /// Backing field for SelectedOption; default! lets it start as default(T) without a
        /// nullable warning.
        /// </summary>
        private T _selectedOption = default!;
        [Parameter] public List<AlsalioRadio<T>> RadioOptions { get; set; } = new List<AlsalioRadio<T>>();
        [Parameter]
        public T? SelectedOption
        {
            get { return _selectedOption; }
            set
            {
                // Skips setting and notifying when the value equals the current one; this includes
                // a null value when the current one is also null.
                if (EqualityComparer<T>.Default.Equals(value!, _selectedOption))
                    return;
                _selectedOption = value;
                // The returned task is not awaited, so the setter returns without waiting for the
                // parent's handler.
                SelectedOptionChanged.InvokeAsync(value);
            }
        }
        [Parameter] public EventCallback<T> SelectedOptionChanged { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public string Label { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With a null or empty option list nothing is rendered, not even the Label caption.
            if (RadioOptions != null && RadioOptions.Count > 0)
            {
                builder.OpenComponent<MudText>(0);
                builder.AddComponentParameter(1, "Typo", Typo.button);
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(3, Label)));
                builder.CloseComponent();

                builder.OpenComponent<MudRadioGroup<T>>(5);
                builder.AddComponentParameter(6, "ReadOnly", ReadOnly);
                builder.AddComponentParameter(7, "Value", SelectedOption);
                // Routing the pick through the property setter means a parent bound with
                // @bind-SelectedOption receives the new value through SelectedOptionChanged.
                builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<T>(this, value => { SelectedOption = value; }));
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(group =>
                {
                    foreach (var radio in RadioOptions)
                    {
                        group.OpenComponent<MudRadio<T>>(10);
                        // Each radio's Value is the option's Item, so picking a radio hands that
                        // Item to ValueChanged; IsChecked is not read here.
                        group.AddComponentParameter(11, "Value", radio.Item);
                        // Read-only groups draw their radios in the default colour instead of the
                        // primary one.
                        group.AddComponentParameter(12, "Color", ReadOnly ? Color.Default : Color.Primary);
                        group.AddAttribute(13, "ChildContent", (RenderFragment)(label => label.AddContent(14, radio.Label)));
                        group.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
        }
    }
}
