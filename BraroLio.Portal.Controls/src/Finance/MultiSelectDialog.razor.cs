/*
 * Shows a MudBlazor dialog where the user ticks any number of strings from a list the caller
 * supplies, and returns them as a filter. The render tree builds a multi-selection MudSelect with
 * one item per entry in Options. Its SelectedValuesChanged callback keeps SelectedValues in step
 * with the select. Filter closes the dialog with an Ok result carrying the selection as a
 * MultiSelectFilterResult, without any validation. Cancel closes the dialog with a canceled
 * result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Collections.Generic;
using System.Linq;
using BraroLio.Portal.Controls.ViewModels.Filter;

namespace BraroLio.Portal.Controls.Finance;

public class MultiSelectDialog : ComponentBase
{
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = default!;
    /// <summary>
    /// Each entry becomes one selectable item that is displayed and returned as the same string. An
    /// empty list renders a select with no items.
    /// </summary>
    [Parameter] public List<string> Options { get; set; } = new List<string>();
    /// <summary>
    /// Starts empty, so pressing Filter with nothing ticked returns an empty list rather than
    /// cancelling. After a change it holds the collection the select passed back.
    /// </summary>
    private IEnumerable<string> SelectedValues { get; set; } = new HashSet<string>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<AlsalioText>(2);
            content.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, "Select values")));
            content.CloseComponent();

            content.OpenComponent<MudForm>(6);
            content.AddAttribute(7, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<MudStack>(8);
                form.AddComponentParameter(9, "Row", true);
                form.AddAttribute(10, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudSelect<string>>(11);
                    stack.AddComponentParameter(12, "Label", "Select");
                    stack.AddComponentParameter(13, "Margin", Margin.Dense);
                    stack.AddComponentParameter(14, "MultiSelection", true);
                    stack.AddComponentParameter(15, "SelectedValues", SelectedValues);
                    stack.AddComponentParameter(16, "SelectedValuesChanged",
                        EventCallback.Factory.Create<IEnumerable<string>>(this, values => SelectedValues = values));
                    stack.AddAttribute(17, "ChildContent", (RenderFragment)(items =>
                    {
                        // All items share sequence number 18, as loop output in a render tree
                        // does. Blazor matches them by position when it re-renders.
                        foreach (var option in Options)
                        {
                            items.OpenComponent<MudSelectItem<string>>(18);
                            items.AddComponentParameter(19, "Value", option);
                            items.AddAttribute(20, "ChildContent", (RenderFragment)(text => text.AddContent(21, option)));
                            items.CloseComponent();
                        }
                    }));
                    stack.CloseComponent();
                }));
                form.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(22, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(23);
            actions.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(25, "ChildContent", (RenderFragment)(text => text.AddContent(26, "Cancel")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(28);
            actions.AddComponentParameter(29, "Color", Color.Primary);
            actions.AddComponentParameter(30, "Variant", Variant.Filled);
            actions.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(32, "ChildContent", (RenderFragment)(text => text.AddContent(33, "Filter")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void Submit()
    {
        // ToList copies the current selection into a new list, so the result does not share the
        // collection held by the select.
        MudDialog.Close(DialogResult.Ok(new MultiSelectFilterResult { Selected = SelectedValues.ToList() }));
    }

    /// <summary>
    /// Any selection already made is dropped, and the caller receives a canceled result.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();
}
