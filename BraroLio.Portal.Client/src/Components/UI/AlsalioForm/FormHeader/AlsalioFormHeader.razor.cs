/*
 * Renders a form header from an AlsalioFormHeaderparams bag inside a full-width MudItem.
 * BuildRenderTree draws nothing when Title, TitleTemplate and Chips are all null, and otherwise
 * hands off to BuildHeaderContent. That method picks one layout: the caller's TitleTemplate as
 * given, a plain h3 title when Chips is null, or a grid with the title beside a virtualised row of
 * AlsalioChip components. Parameters is one shared settings object, and its setter raises
 * ParametersChanged only when a different instance is supplied.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using MudBlazor;
using System.ComponentModel.DataAnnotations;

namespace BraroLio.Portal.Client.Components.UI.AlsalioForm.FormHeader;

[Authorize]
public class AlsalioFormHeader: ComponentBase
{
    /// <summary>
    /// Starts as a fresh settings object, so Parameters holds a default bag until a parent supplies
    /// one.
    /// </summary>
    private AlsalioFormHeaderparams _parameters = new AlsalioFormHeaderparams();
    [Parameter] [Required(ErrorMessage = "Header Parameters Required.")] public AlsalioFormHeaderparams Parameters
    {
        get => _parameters;
        set
        {
            // Reference comparison, since the settings class defines no equality of its own:
            // changing properties on the same instance and passing it again raises no
            // ParametersChanged.
            if (_parameters == value)
            {
                return;
            }
            _parameters = value;
            ParametersChanged.InvokeAsync(value);
        }
    }
    [Parameter] public EventCallback<AlsalioFormHeaderparams> ParametersChanged { get; set; }

    private readonly string _searchString = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Title and Chips default to non-null values, so this early return only happens when a
        // caller has set both of them, and TitleTemplate, to null.
        if (Parameters.Title == null && Parameters.TitleTemplate == null && Parameters.Chips == null)
        {
            return;
        }
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "Class", "py-4");
        builder.AddComponentParameter(2, "xs", 12);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildHeaderContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// TitleTemplate outranks the other settings; when it is null, Chips decides the layout. With
    /// the default bag, Chips is an empty list rather than null, so the grid branch runs and shows
    /// the title with no chips.
    /// </summary>
    private void BuildHeaderContent(RenderTreeBuilder builder)
    {
        if (Parameters.TitleTemplate != null)
        {
            builder.AddContent(33, Parameters.TitleTemplate);
            return;
        }
        if (Parameters.Chips == null)
        {
            builder.OpenComponent<MudText>(29);
            builder.AddComponentParameter(30, "Typo", Typo.h3);
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(32, Parameters.Title)));
            builder.CloseComponent();
            return;
        }
        builder.OpenComponent<MudGrid>(4);
        builder.AddComponentParameter(5, "Class", "pa-0");
        // Vertically centres the title and the chip row in the grid.
        builder.AddComponentParameter(6, "Style", "align-items:center");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildTitleWithChips);
        builder.CloseComponent();
    }

    private void BuildTitleWithChips(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(8);
        builder.AddComponentParameter(9, "Class", "pa-0");
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenComponent<MudText>(11);
            itemBuilder.AddComponentParameter(12, "Class", "pa-1 pl-0");
            itemBuilder.AddComponentParameter(13, "Typo", Typo.h3);
            itemBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(15, Parameters.Title)));
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(16, "\r\n                    ");
        builder.OpenComponent<MudItem>(17);
        builder.AddComponentParameter(18, "Class", "pa-0");
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            // Virtualize draws the Chips list through the chip template below; it creates
            // components only for the entries it displays.
            itemBuilder.OpenComponent<Virtualize<AlsalioHeaderChips>>(20);
            itemBuilder.AddComponentParameter(21, "Items", Parameters.Chips);
            itemBuilder.AddComponentParameter(22, "ChildContent", (RenderFragment<AlsalioHeaderChips>)(chip => chipBuilder =>
            {
                // Each chip is drawn small, with its colour, tooltip placement, label and helper
                // text taken from the matching AlsalioHeaderChips entry.
                chipBuilder.OpenComponent<AlsalioChip.AlsalioChip>(23);
                chipBuilder.AddComponentParameter(24, "Size", Size.Small);
                chipBuilder.AddComponentParameter(25, "Color", chip.Color);
                chipBuilder.AddComponentParameter(26, "Placement", chip.Placement);
                chipBuilder.AddComponentParameter(27, "Label", chip.Label);
                chipBuilder.AddComponentParameter(28, "HelperText", chip.HelperText);
                chipBuilder.CloseComponent();
            }));
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}

/// <summary>
/// Settings bag for AlsalioFormHeader; only Title, Chips and TitleTemplate are read by the header
/// render code.
/// </summary>
public class AlsalioFormHeaderparams
{
    public string                 Title           { get; set; } = string.Empty;
    public List<AlsalioHeaderChips> Chips           { get; set; } = new List<AlsalioHeaderChips>();
    public bool                   IsToolBarEnabled { get; set; } = true;
    public List<AlsalioFormToolItem> ToolItems       { get; set; } = new List<AlsalioFormToolItem>();
    public bool                   IsReadOnly      { get; set; }
    /// <summary>
    /// Null by default; once set, it replaces the whole title and chip layout.
    /// </summary>
    public RenderFragment         TitleTemplate    { get; set; }
    public string  Entity  { get; set; }
    public string  Style   { get; set; } = "height: 100%; background-color: transparent";
    public bool    IsSearchEnabled { get; set; }
}

/// <summary>
/// One entry per header chip; each property is passed to the matching AlsalioChip parameter.
/// </summary>
public class AlsalioHeaderChips
{
    public Color     Color     { get; set; } = Color.Primary;
    public string    Label     { get; set; } = string.Empty;
    public string    HelperText { get; set; } = string.Empty;
    public Placement Placement { get; set; } = Placement.Start;
}

public class AlsalioFormToolItem
{
    public string        Name     { get; set; } = string.Empty;
    public EventCallback OnClick     { get; set; }
    public string        ToolTip { get; set; } = string.Empty;
    /// <summary>
    /// Default icon, given as SVG path markup.
    /// </summary>
    public string Icon    { get; set; } = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-6h2v6zm0-8h-2V7h2v2z\"/>";
    public Color Color { get; set; } = Color.Primary;
}
