/*
 * A labelled text input. It renders a MudText label above a MudTextField<string> whose value is
 * two-way bound through BindingValue and BindingValueChanged. The input's value is always handled
 * as a string. TValue is forwarded only as the field's ValueType attribute. IsMandatory,
 * Validation, Disabled, InputType and an optional MaxLength are passed through to the text field,
 * along with any unmatched attributes the caller supplies.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.UI.AlsalioForm.FormInput
{
    [Authorize]
    public class AlsalioFormInput<TValue> : ComponentBase
    {
        [Parameter] public string Label { get; set; } = string.Empty;
        [Parameter] public string ErrorText { get; set; } = string.Empty;
        [Parameter] public bool Error { get; set; }
        [Parameter] public string InputType { get; set; } = "text";
        [Parameter] public Variant Variant { get; set; } = Variant.Filled;
        [Parameter] public bool Outlined { get; set; } = true;
        [Parameter] public bool IsMandatory { get; set; } = false;
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public object Validation { get; set; }

        [Parameter] public int MaxLength { get; set; }
        /// <summary>
        /// Collects any attribute the caller sets that is not declared here. These are splatted
        /// onto the text field before Required, Validation and the later attributes, so for a
        /// duplicate name the explicitly added attribute takes precedence.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true)] public IDictionary<string, object> InputAttributes { get; set; } = new Dictionary<string, object>();
        [Parameter] public TValue Value { get; set; }
        [Parameter] public bool Dense { get; set; } = false;
        [Parameter] public bool Disabled { get; set; } = false;
        [Parameter] public bool Required { get; set; } = false;

        private string _value = string.Empty;
        private readonly string _bindingValue = string.Empty;

        /// <summary>
        /// Raises BindingValueChanged only when the string actually changes. Typing "ab" over "ab"
        /// therefore sends no notification.
        /// </summary>
        [Parameter] public string BindingValue { get => _value; set {if (_value != value){ _value = value; BindingValueChanged.InvokeAsync(value);}}}
        [Parameter] public EventCallback<string> BindingValueChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "Typo", Typo.button);
            builder.AddAttribute(2, "Class", "alsalio-label");
            builder.AddAttribute(3, "Variant", "Outlined");
            builder.AddAttribute(4, "Outlined", "true");
            builder.AddAttribute(5, "Dense", "true");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(7, Label)));
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(8);
            // Passes the CLR type of TValue, for example typeof(int), as an attribute. The field
            // itself is still a MudTextField<string>.
            builder.AddAttribute(9, "ValueType", typeof(TValue));
            builder.AddAttribute(10, "type", InputType);
            builder.AddAttribute(11, "Variant", Variant.Outlined);
            builder.AddAttribute(12, "Margin", Margin.Dense);
            builder.AddAttribute(13, "Disabled", Disabled);
            builder.AddMultipleAttributes(14, InputAttributes);
            // The text field's Required comes from IsMandatory, not from the Required parameter.
            builder.AddAttribute(15, "Required", IsMandatory);
            builder.AddAttribute(16, "Validation", Validation);
            // MaxLength defaults to 0 and is passed to the text field only when set.
            if (MaxLength > 0)
                builder.AddAttribute(17, "MaxLength", MaxLength);
            builder.AddAttribute(18, "Style", "max-width:500px");
            builder.AddAttribute(19, "Class", "mb-4");
            builder.AddAttribute(20, "Value", BindingValue);
            // Each edit in the field flows through the BindingValue setter, so the parent learns
            // of it via BindingValueChanged.
            builder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => BindingValue = value));
            builder.CloseComponent();
        }
    }
}
