/*
 * Shows a MudBlazor dialog where the user picks a from/to date range and returns that range to the
 * code that opened the dialog. BuildRenderTree draws two date pickers bound to FromDate and
 * ToDate, an error line that shows _errorMessage, and Cancel and Filter buttons. Filter runs
 * Submit. If the range is reversed, Submit sets the error text and leaves the dialog open.
 * Otherwise it closes the dialog with an Ok result carrying a DateFilterResult. Cancel closes the
 * dialog with a canceled result.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Controls.ViewModels.Filter;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.Finance;

public class DateDialog : ComponentBase
{
    /// <summary>
    /// The MudBlazor dialog host sets this value. Submit and Cancel both close the dialog through
    /// it.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = default!;
    /// <summary>
    /// These defaults are read from the clock when the component instance is created, so they give
    /// a one-year window that ends now, including the time of day. Values passed in by a caller
    /// replace them.
    /// </summary>
    [Parameter] public DateTime? FromDate { get; set; } = DateTime.Now.AddYears(-1);
    [Parameter] public DateTime? ToDate { get; set; } = DateTime.Now;

    /// <summary>
    /// Shown in the error line under the pickers. It stays empty until Submit sees a reversed
    /// range.
    /// </summary>
    private string _errorMessage = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<AlsalioText>(2);
            content.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, "Select date range")));
            content.CloseComponent();

            content.OpenComponent<MudForm>(6);
            content.AddAttribute(7, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<MudStack>(8);
                form.AddComponentParameter(9, "Row", true);
                form.AddAttribute(10, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudDatePicker>(11);
                    stack.AddComponentParameter(12, "Label", "From date");
                    stack.AddComponentParameter(13, "Date", FromDate);
                    // This is a hand-written two-way binding: the picker shows FromDate and writes
                    // the user's choice back through DateChanged. The callback's receiver is this,
                    // so the dialog re-renders afterwards and passes the new value back into the
                    // picker.
                    stack.AddComponentParameter(14, "DateChanged",
                        EventCallback.Factory.Create<DateTime?>(this, value => FromDate = value));
                    stack.CloseComponent();

                    stack.OpenComponent<MudDatePicker>(16);
                    stack.AddComponentParameter(17, "Label", "To date");
                    stack.AddComponentParameter(18, "Date", ToDate);
                    stack.AddComponentParameter(19, "DateChanged",
                        EventCallback.Factory.Create<DateTime?>(this, value => ToDate = value));
                    stack.CloseComponent();
                }));
                form.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenElement(21, "div");
            content.AddAttribute(22, "style", "margin-top: 8px");
            content.OpenComponent<AlsalioText>(23);
            content.AddComponentParameter(24, "Color", Color.Error);
            content.AddComponentParameter(25, "Typo", Typo.body2);
            content.AddComponentParameter(26, "FontWeight", (TextFontWeight?)TextFontWeight.Bold);
            // The message is read at render time, so text stored by Submit appears on the
            // re-render that follows the Filter click.
            content.AddAttribute(27, "ChildContent", (RenderFragment)(error => error.AddContent(28, _errorMessage)));
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.AddAttribute(29, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(30);
            actions.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(32, "ChildContent", (RenderFragment)(text => text.AddContent(33, "Cancel")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(35);
            actions.AddComponentParameter(36, "Color", Color.Primary);
            actions.AddComponentParameter(37, "Variant", Variant.Filled);
            actions.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(39, "ChildContent", (RenderFragment)(text => text.AddContent(40, "Filter")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void Submit()
    {
        // Equal dates pass, and only a From later than To is rejected. For example, a From one day
        // after To sets the message, and the early return keeps the dialog open.
        if (FromDate > ToDate)
        {
            _errorMessage = "Please ensure that the 'From' date is before the 'To' date";
            return;
        }

        // Closing with an Ok result hands the chosen range to the code awaiting the dialog's
        // result.
        MudDialog.Close(DialogResult.Ok(new DateFilterResult { FromDate = FromDate.Value, ToDate = ToDate.Value }));
    }

    /// <summary>
    /// Skips validation, so no DateFilterResult reaches the caller.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();
}
