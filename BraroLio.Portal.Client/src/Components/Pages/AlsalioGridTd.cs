/*
 * Renders one grid cell by building the render tree by hand. BuildRenderTree wraps a MudTd around
 * BuildContent, which switches on DataType and emits the matching MudBlazor component from
 * DataValue and the parameters that apply to that type. Button cells report clicks to the parent:
 * IconButton and Settings cells through OnSettingButtonClick to the two delegate parameters, and
 * the edit/delete pair through the two EventCallbacks. Every DataType without its own case, String
 * included, writes DataValue as plain text.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Helpers;

namespace BraroLio.Portal.Client.Components.Pages;

/// <summary>
/// One cell of an Alsalio grid row: a MudTd whose content follows <see cref="DataType"/> (text,
/// number, picture, chip, icon, link, icon button, or the edit/delete button pair).
/// </summary>
[Authorize]
public class AlsalioGridTd : ComponentBase
{
    [Parameter] public string? DataLabel { get; set; }
    /// <summary>
    /// The content for every type except the edit/delete pair: plain text, image source, chip text,
    /// icon, link text, or the value handed to the setting callbacks.
    /// </summary>
    [Parameter] public string? DataValue { get; set; }
    /// <summary>
    /// Defaults to String, which has no case of its own and so lands in the plain-text default
    /// branch.
    /// </summary>
    [Parameter] public AlsalioGridPageColumnType DataType { get; set; } = AlsalioGridPageColumnType.String;
    /// <summary>Address of a Link cell.</summary>
    [Parameter] public string? Link { get; set; }
    /// <summary>Colour of an Icon cell, whose DataValue is the icon.</summary>
    [Parameter] public Color IconColor { get; set; } = Color.Default;
    /// <summary>Background of a Chip cell; the text takes the contrasting colour.</summary>
    [Parameter] public string? ChipColour { get; set; }
    /// <summary>Icon of an IconButton cell; the settings icon when empty.</summary>
    [Parameter] public string? Icon { get; set; }
    /// <summary>
    /// Affects only the IconButton/Settings button; the edit/delete pair is governed by
    /// CanEditLabel and CanDeleteLabel instead.
    /// </summary>
    [Parameter] public bool Disabled { get; set; }
    /// <summary>Called with DataValue as a number when an IconButton/Settings cell is clicked.</summary>
    [Parameter] public Func<int, Task>? OnSettingClick { get; set; }
    /// <summary>Called with DataValue when an IconButton/Settings cell is clicked.</summary>
    [Parameter] public Func<string, Task>? OnSettingNameClick { get; set; }
    /// <summary>
    /// Both flags default to false, so an IconButtonGroup cell shows both buttons disabled unless
    /// the parent sets them.
    /// </summary>
    [Parameter] public bool CanEditLabel { get; set; }
    [Parameter] public bool CanDeleteLabel { get; set; }
    [Parameter] public EventCallback OnEditButtonClick { get; set; }
    [Parameter] public EventCallback OnDeleteButtonClick { get; set; }

    /// <summary>
    /// One click may fire both callbacks, the numeric one first. OnSettingClick runs only when
    /// DataValue parses as an int (for example "42" gives 42, while "abc" is skipped).
    /// OnSettingNameClick then gets DataValue, or an empty string when it is null.
    /// </summary>
    private async Task OnSettingButtonClick()
    {
        if (OnSettingClick != null && int.TryParse(DataValue, out var id))
            await OnSettingClick(id);
        if (OnSettingNameClick != null)
            await OnSettingNameClick(DataValue ?? string.Empty);
    }

    /// <summary>
    /// The cell's content goes in as the MudTd's ChildContent fragment, so it renders inside the
    /// cell. Sequence numbers are fixed literals, unique within each branch, so Blazor's diffing
    /// can match frames from one render to the next.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTd>(0);
        builder.AddComponentParameter(1, "DataLabel", DataLabel);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)BuildContent);
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        switch (DataType)
        {
            case AlsalioGridPageColumnType.Picture:
                builder.OpenComponent<MudAvatar>(10);
                builder.AddComponentParameter(11, "Size", Size.Small);
                builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(avatar =>
                {
                    avatar.OpenComponent<MudImage>(13);
                    // A null or empty DataValue shows the placeholder image instead of an empty
                    // source.
                    avatar.AddComponentParameter(14, "Src", string.IsNullOrEmpty(DataValue) ? "img/no-image.png" : DataValue);
                    avatar.CloseComponent();
                }));
                builder.CloseComponent();
                break;

            case AlsalioGridPageColumnType.Chip:
                builder.OpenComponent<MudChip<string>>(20);
                builder.AddComponentParameter(21, "Size", Size.Small);
                builder.AddComponentParameter(22, "Text", DataValue);
                // With no ChipColour, no Style is set and the chip keeps MudChip's default look.
                if (!string.IsNullOrEmpty(ChipColour))
                    builder.AddComponentParameter(23, "Style", $"color: {LabelHelper.GetContrastingTextColor(ChipColour)}; background-color: {ChipColour}");
                builder.CloseComponent();
                break;

            case AlsalioGridPageColumnType.Icon:
                builder.OpenComponent<MudIcon>(30);
                builder.AddComponentParameter(31, "Icon", DataValue);
                builder.AddComponentParameter(32, "Color", IconColor);
                builder.AddComponentParameter(33, "Size", Size.Small);
                builder.CloseComponent();
                break;

            case AlsalioGridPageColumnType.Link:
                builder.OpenComponent<MudLink>(40);
                builder.AddComponentParameter(41, "Href", Link);
                builder.AddComponentParameter(42, "ChildContent", (RenderFragment)(link => link.AddContent(43, DataValue)));
                builder.CloseComponent();
                break;

            case AlsalioGridPageColumnType.IconButton:
            case AlsalioGridPageColumnType.Settings:
                builder.OpenComponent<MudIconButton>(50);
                builder.AddComponentParameter(51, "Icon", string.IsNullOrEmpty(Icon) ? Icons.Material.Filled.Settings : Icon);
                builder.AddComponentParameter(52, "Size", Size.Small);
                builder.AddComponentParameter(53, "Disabled", Disabled);
                // Creating the callback with this as receiver makes the cell re-render after
                // OnSettingButtonClick completes.
                builder.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSettingButtonClick));
                builder.CloseComponent();
                break;

            // Two buttons in the same cell. Each Disabled is the inverse of its Can flag, and each
            // click invokes the parent's EventCallback, which completes without effect when the
            // parent did not set it.
            case AlsalioGridPageColumnType.IconButtonGroup:
                builder.OpenComponent<MudIconButton>(60);
                builder.AddComponentParameter(61, "Icon", Icons.Material.Filled.Edit);
                builder.AddComponentParameter(62, "Size", Size.Small);
                builder.AddComponentParameter(63, "Disabled", !CanEditLabel);
                builder.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditButtonClick.InvokeAsync()));
                builder.CloseComponent();
                builder.OpenComponent<MudIconButton>(65);
                builder.AddComponentParameter(66, "Icon", Icons.Material.Filled.Delete);
                builder.AddComponentParameter(67, "Size", Size.Small);
                builder.AddComponentParameter(68, "Disabled", !CanDeleteLabel);
                builder.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteButtonClick.InvokeAsync()));
                builder.CloseComponent();
                break;

            // Every other column type, including the String default, shows DataValue as text; a
            // null value adds nothing.
            default:
                builder.AddContent(90, DataValue);
                break;
        }
    }
}
