/*
 * Renders a labelled boolean checkbox as a MudGrid with two MudItems: a button-style MudText
 * showing Label, then a MudCheckBox<bool>. Most parameters pass straight through to MudCheckBox,
 * except Color, which drops to Color.Default while ReadOnly is set. CheckedState is bound both
 * ways: MudCheckBox receives it as Value, and its ValueChanged writes back through the
 * CheckedState setter, which stores the value and raises CheckedStateChanged only when it differs.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Services;
using MudBlazor.Utilities;

namespace BraroLio.Portal.Client.Components.UI.AlsalioCheckBoxes;

[Authorize]
public class AlsalioCheckBox: ComponentBase
{
    /// <summary>
    /// Default checked icon, given as SVG path markup and handed unchanged to MudCheckBox's
    /// CheckedIcon.
    /// </summary>
    [Parameter] public string   CheckedIcon      { get; set; } = @"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M19 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.11 0 2-.9 2-2V5c0-1.1-.89-2-2-2zm-9 14l-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z""/>";
    [Parameter] public string   Label            { get; set; } = string.Empty;
    [Parameter] public LabelPosition   LabelPosition   { get; set; } = LabelPosition.End;
    [Parameter] public Size     Size             { get; set; } = Size.Medium;
    [Parameter] public Color    PrimaryColor           { get; set; } = Color.Primary;
    [Parameter] public Color    UncheckedColor     { get; set; } = Color.Primary;
    /// <summary>
    /// The early return on an equal value means a parent passing back the value it just received
    /// raises no second CheckedStateChanged. The task from InvokeAsync is not awaited, so the
    /// setter returns before the parent's handler completes.
    /// </summary>
    [Parameter] public bool     CheckedState         { get => _checkedState; set {
            if (_checkedState == value)
            {
                return;
            }
            _checkedState = value;
            CheckedStateChanged.InvokeAsync(value);
        } }
    [Parameter] public bool     Disabled         { get; set; } = false;
    [Parameter] public bool     Required         { get; set; } = false;
    [Parameter] public bool     ReadOnly         { get; set; } = false;
    [Parameter] public string   ErrorText        { get; set; } = string.Empty;
    [Parameter] public string   RequiredError    { get; set; } = string.Empty;
    [Parameter] public bool     Dense            { get; set; } = false;
    [Parameter] public bool     Error            { get; set; } = false;

    /// <summary>
    /// Backing store for CheckedState; it starts false until a parent or the checkbox sets it.
    /// </summary>
    private bool _checkedState;
    [Parameter] public EventCallback<bool> CheckedStateChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Class", "pa-3");
        // Grid content is built in BuildGridContent; the sequence numbers carry on from 3 there,
        // so every frame in this component keeps a distinct number.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildGridContent);
        builder.CloseComponent();
    }

    private void BuildGridContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(3);
        builder.AddComponentParameter(4, "Class", "pa-0 mt-sm-2");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenComponent<MudText>(6);
            itemBuilder.AddComponentParameter(7, "Typo", Typo.button);
            itemBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(9, Label)));
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        // Whitespace text between the label item and the checkbox item.
        builder.AddMarkupContent(10, "\r\n    ");
        builder.OpenComponent<MudItem>(11);
        builder.AddComponentParameter(12, "Class", "pa-0 ps-1");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenComponent<MudCheckBox<bool>>(14);
            itemBuilder.AddComponentParameter(15, "CheckedIcon", CheckedIcon);
            itemBuilder.AddComponentParameter(16, "LabelPosition", LabelPosition);
            itemBuilder.AddComponentParameter(17, "Disabled", Disabled);
            itemBuilder.AddComponentParameter(18, "Required", Required);
            itemBuilder.AddComponentParameter(19, "ReadOnly", ReadOnly);
            itemBuilder.AddComponentParameter(20, "Dense", Dense);
            itemBuilder.AddComponentParameter(21, "Size", Size);
            // While ReadOnly is set the checkbox is drawn in the default colour whatever
            // PrimaryColor holds; for example, ReadOnly true with PrimaryColor Error still gives
            // Color.Default.
            itemBuilder.AddComponentParameter(22, "Color", ReadOnly ? Color.Default : PrimaryColor);
            // MudCheckBox takes a nullable colour here; a boxed Color sets it.
            itemBuilder.AddComponentParameter(23, "UnCheckedColor", UncheckedColor);
            itemBuilder.AddComponentParameter(24, "Error", Error);
            itemBuilder.AddComponentParameter(25, "ErrorText", ErrorText);
            itemBuilder.AddComponentParameter(26, "RequiredError", RequiredError);
            itemBuilder.AddComponentParameter(27, "Value", CheckedState);
            // The callback is created with this component as receiver, so after the assignment
            // runs, this component re-renders. The assignment goes through the setter, which
            // forwards a changed value to CheckedStateChanged.
            itemBuilder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => CheckedState = value));
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
