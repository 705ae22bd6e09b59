/*
 * Shows a MudBlazor dialog for entering a numeric from/to range used as a filter. Two decimal
 * numeric fields are bound to FromValue and ToValue, with an error line under them that renders
 * _errorMessage and an action row holding Cancel and Filter. Submit checks the order of the two
 * values. A reversed range only sets the error text, while a valid one closes the dialog with an
 * Ok result wrapping a DecimalFilterResult. Cancel closes the dialog with a canceled result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Controls.ViewModels.Filter;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.Finance;

public class DecimalDialog : ComponentBase
{
    /// <summary>
    /// The MudBlazor dialog host sets this value. Submit and Cancel close the dialog through it.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = default!;
    /// <summary>
    /// FromValue starts at 0 and ToValue at 9999999, so a dialog nobody edits submits the range 0
    /// to 9999999.
    /// </summary>
    [Parameter] public decimal FromValue { get; set; }
    [Parameter] public decimal ToValue { get; set; } = 9999999;

    private string _errorMessage = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<AlsalioText>(2);
            content.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, "Enter Range")));
            content.CloseComponent();

            content.OpenComponent<MudForm>(6);
            content.AddAttribute(7, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<MudStack>(8);
                form.AddComponentParameter(9, "Row", true);
                form.AddAttribute(10, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudNumericField<decimal>>(11);
                    stack.AddComponentParameter(12, "Label", "From");
                    // F2 formats the displayed number with two decimal places, so 5 shows as 5.00.
                    stack.AddComponentParameter(13, "Format", "F2");
                    stack.AddComponentParameter(14, "Variant", Variant.Outlined);
                    stack.AddComponentParameter(15, "Margin", Margin.Dense);
                    stack.AddComponentParameter(16, "Value", FromValue);
                    // Value together with ValueChanged makes a hand-written two-way binding. The
                    // callback's receiver is this, so the dialog re-renders with the new number
                    // after each change.
                    stack.AddComponentParameter(17, "ValueChanged",
                        EventCallback.Factory.Create<decimal>(this, value => FromValue = value));
                    stack.CloseComponent();

                    stack.OpenComponent<MudNumericField<decimal>>(19);
                    stack.AddComponentParameter(20, "Label", "To");
                    stack.AddComponentParameter(21, "Format", "F2");
                    stack.AddComponentParameter(22, "Variant", Variant.Outlined);
                    stack.AddComponentParameter(23, "Margin", Margin.Dense);
                    stack.AddComponentParameter(24, "Value", ToValue);
                    stack.AddComponentParameter(25, "ValueChanged",
                        EventCallback.Factory.Create<decimal>(this, value => ToValue = value));
                    stack.CloseComponent();
                }));
                form.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenElement(27, "div");
            content.AddAttribute(28, "style", "margin-top: 8px");
            content.OpenComponent<AlsalioText>(29);
            content.AddComponentParameter(30, "Color", Color.Error);
            content.AddComponentParameter(31, "Typo", Typo.body2);
            content.AddComponentParameter(32, "FontWeight", (TextFontWeight?)TextFontWeight.Bold);
            // The message is read on each render, so the re-render after the Filter click shows
            // whatever Submit stored.
            content.AddAttribute(33, "ChildContent", (RenderFragment)(error => error.AddContent(34, _errorMessage)));
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.AddAttribute(35, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(36);
            actions.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(38, "ChildContent", (RenderFragment)(text => text.AddContent(39, "Cancel")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(41);
            actions.AddComponentParameter(42, "Color", Color.Primary);
            actions.AddComponentParameter(43, "Variant", Variant.Filled);
            actions.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(45, "ChildContent", (RenderFragment)(text => text.AddContent(46, "Filter")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void Submit()
    {
        // Only a From strictly greater than To fails. From 12.5 with To 10 sets the message and
        // returns without closing, while From 10 with To 10 is accepted.
        if (FromValue > ToValue)
        {
            _errorMessage = "Please ensure that the 'From' value is lower than the 'To' value";
            return;
        }

        // The code awaiting the dialog receives this DecimalFilterResult as the data of the Ok
        // result.
        MudDialog.Close(DialogResult.Ok(new DecimalFilterResult { From = FromValue, To = ToValue }));
    }

    /// <summary>
    /// Skips validation and returns a canceled result, so no range reaches the caller.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();
}
