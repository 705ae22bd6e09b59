/*
 * Renders a card for creating a label, with a live chip preview above a form for name, description
 * and colour, built by hand in BuildRenderTree instead of in markup. Every field writes through
 * its ValueChanged callback into the one _createDto, and each render reads that same object for
 * the chip, the form model and the button's disabled state. Clicking the button runs CreateLabel,
 * which validates through the captured MudForm reference and passes the DTO to the parent's
 * HandleSubmit. When that returns true, the form is reset and OnCancelClick is raised. A failed
 * validation shows a snackbar instead.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using MudBlazor;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Interface;
using Color = MudBlazor.Color;
using BraroLio.Portal.Client.Helpers;
using static MudBlazor.CategoryTypes;
using BraroLio.Portal.Controls;
using Microsoft.AspNetCore.Authorization;

namespace BraroLio.Portal.Client.Pages.Labels;

[Authorize]
public class NewLabel : Microsoft.AspNetCore.Components.ComponentBase
{
    [Inject]
    public ISnackbar SnackBar { get; set; } = null!;
    /// <summary>
    /// Besides any cancel use the parent makes of it, this is raised by BackToPreviosStage after a
    /// successful submit. If no delegate is bound, InvokeAsync completes without doing anything.
    /// </summary>
    [Parameter] public EventCallback OnCancelClick { get; set; }

    /// <summary>
    /// Supplied by the parent. True means the label was created, so the form resets and the
    /// component hands back through OnCancelClick. False leaves the entered values in place. Null
    /// means a click only validates.
    /// </summary>
    [Parameter] public Func<LabelCreateDto, Task<bool>>? HandleSubmit { get; set; }

    /// <summary>
    /// The single model shared by the preview chip, the form, the three fields and the button. The
    /// field callbacks mutate it in place rather than replacing it.
    /// </summary>
    private LabelCreateDto _createDto = new LabelCreateDto();
    /// <summary>
    /// Set by the reference capture on the MudForm, so it stays null until the first render.
    /// CreateLabel does nothing while it is null.
    /// </summary>
    private MudForm? _form;
    private readonly LabelCreateDtoValidator _validator = new LabelCreateDtoValidator();
    MudColorPicker? _colorPicker = new MudColorPicker();

    /// <summary>
    /// BackgroundColor and _colorArray read through this without a null check, so an ancestor must
    /// cascade a ClientConfig before this component renders.
    /// </summary>
    [CascadingParameter]
    public ClientConfig ClientConfig { get; set; }

    /// <summary>
    /// Whitespace-only names count as empty here. For example, "  " previews as "Label Preview".
    /// </summary>
    private string chipText => string.IsNullOrWhiteSpace(_createDto.LabelName) ? "Label Preview" : _createDto.LabelName;

    protected MudBlazor.Utilities.MudColor BackgroundColor => ClientConfig.Theme.PaletteLight.Primary;
    protected string[] _colorArray => ClientConfig.ComponentColorPalette;

    /// <summary>
    /// Sequence numbers restart at 0 inside each RenderFragment lambda because every fragment
    /// builds its own frames. Within a fragment they must stay fixed per call site so the renderer
    /// can diff frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioDashboardCard>(0);
        builder.AddComponentParameter(1, "Title", "Create New Label");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(0, "div");
            content.AddAttribute(1, "style", "margin-top:10px");

            content.OpenComponent<MudChip<string>>(2);
            // Recomputed on every render. Picking a colour or typing a name updates the preview at
            // once, with a text colour chosen by LabelHelper to contrast with the background.
            content.AddComponentParameter(3, "Style", $"color: {LabelHelper.GetContrastingTextColor(_createDto.Colour)}; background-color: {_createDto.Colour}");
            content.AddComponentParameter(4, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, chipText)));
            content.CloseComponent();

            content.OpenComponent<MudForm>(5);
            content.AddComponentParameter(6, "Model", _createDto);
            content.AddComponentParameter(7, "Class", "mt-5");
            // MudForm calls ValidateValue with the model and a property name for each field whose
            // For expression ties it to a DTO property.
            content.AddComponentParameter(8, "Validation", (Func<object, string, Task<IEnumerable<string>>>)_validator.ValidateValue);
            content.AddComponentParameter(9, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<MudGrid>(0);
                form.AddComponentParameter(1, "Style", "align-items:center");
                form.AddComponentParameter(2, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(0);
                    // MudGrid splits a row into 12 columns, so four items at md=3 each (4 × 3 =
                    // 12) sit side by side on medium and wider screens.
                    grid.AddComponentParameter(1, "md", 3);
                    grid.AddComponentParameter(2, "style", "height: 150px;");
                    grid.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderNameField);
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(4);
                    grid.AddComponentParameter(5, "md", 3);
                    grid.AddComponentParameter(6, "style", "height: 150px;");
                    grid.AddComponentParameter(7, "ChildContent", (RenderFragment)RenderDescriptionField);
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(8);
                    grid.AddComponentParameter(9, "md", 3);
                    grid.AddComponentParameter(10, "style", "height: 150px;");
                    grid.AddComponentParameter(11, "ChildContent", (RenderFragment)RenderColourField);
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(12);
                    grid.AddComponentParameter(13, "md", 3);
                    grid.AddComponentParameter(14, "style", "height: 106px;");
                    grid.AddComponentParameter(15, "ChildContent", (RenderFragment)RenderCreateButton);
                    grid.CloseComponent();
                }));
                form.CloseComponent();
            }));
            // The capture is added after all the MudForm parameters, as the builder requires, and
            // before the component is closed.
            content.AddComponentReferenceCapture(10, value => _form = (MudForm)value);
            content.CloseComponent();

            content.CloseElement();
        }));
        builder.CloseComponent();
        // Emitted after the card closes, as a sibling at the top level. It fixes the height of
        // MudBlazor picker containers.
        builder.AddMarkupContent(3, "<style>\r\n    .mud-picker-container {\r\n        height: 120px;\r\n    }\r\n</style>");
    }

    private void RenderNameField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.button);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(caption => caption.AddContent(0, "Label Name*")));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(3);
        // Links the field to LabelName so the form's validator can report errors against this
        // input.
        builder.AddComponentParameter(4, "For", (Expression<Func<string>>)(() => _createDto.LabelName));
        builder.AddComponentParameter(5, "Class", "mb-4");
        builder.AddComponentParameter(6, "data-cy-ref", "alsalio-portal-label-name");
        builder.AddComponentParameter(7, "Variant", Variant.Outlined);
        builder.AddComponentParameter(8, "Margin", Margin.Dense);
        // Updates on each keystroke, so the chip and the button's disabled state refresh while
        // typing. The description field omits this, so it updates only when its value is
        // committed.
        builder.AddComponentParameter(9, "Immediate", true);
        builder.AddComponentParameter(10, "Value", _createDto.LabelName);
        builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _createDto.LabelName = value));
        builder.CloseComponent();
    }

    private void RenderDescriptionField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.button);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(caption => caption.AddContent(0, "Label Description")));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(3);
        builder.AddComponentParameter(4, "For", (Expression<Func<string>>)(() => _createDto.LabelDescription));
        builder.AddComponentParameter(5, "Class", "mb-4");
        builder.AddComponentParameter(6, "data-cy-ref", "alsalio-portal-label-description");
        builder.AddComponentParameter(7, "Variant", Variant.Outlined);
        builder.AddComponentParameter(8, "Margin", Margin.Dense);
        builder.AddComponentParameter(9, "Value", _createDto.LabelDescription);
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _createDto.LabelDescription = value));
        builder.CloseComponent();
    }

    private void RenderColourField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.button);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(caption => caption.AddContent(0, "Label Color")));
        builder.CloseComponent();

        // With an empty palette only the caption renders. Colour then stays unset and the create
        // button stays disabled.
        if (_colorArray.Length != 0)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", "width:40%");

            builder.OpenComponent<MudSelect<string>>(5);
            builder.AddComponentParameter(6, "Margin", Margin.Dense);
            builder.AddComponentParameter(7, "Variant", Variant.Outlined);
            builder.AddComponentParameter(8, "Class", "mb-4");
            // Adds MudBlazor's own required check, with its own message, on top of the form-level
            // validator.
            builder.AddComponentParameter(9, "Required", true);
            builder.AddComponentParameter(10, "RequiredError", "Label Color must not be empty");
            builder.AddComponentParameter(11, "Value", _createDto.Colour);
            builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _createDto.Colour = value));
            builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(options =>
            {
                // Virtualize renders only the options scrolled into view, which keeps long
                // palettes cheap.
                options.OpenComponent<Virtualize<string>>(0);
                options.AddComponentParameter(1, "Items", _colorArray);
                options.AddComponentParameter(2, "ChildContent", (RenderFragment<string>)(color => item =>
                {
                    item.OpenComponent<MudSelectItem<string>>(0);
                    // The option's value is the colour string itself, so the selected entry is
                    // stored unchanged in Colour and used directly in the chip's CSS.
                    item.AddComponentParameter(1, "Value", color);
                    item.AddComponentParameter(2, "ChildContent", (RenderFragment)(swatch =>
                    {
                        swatch.OpenElement(0, "div");
                        swatch.AddAttribute(1, "style", $"display:flex;height:20px;border-radius:10px; background-color:{color}");
                        swatch.CloseElement();
                    }));
                    item.CloseComponent();
                }));
                options.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }

    private void RenderCreateButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Filled);
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateLabel));
        builder.AddComponentParameter(3, "Color", Color.Primary);
        builder.AddComponentParameter(4, "Size", Size.Small);
        builder.AddComponentParameter(5, "Style", "margin: 5px");
        // All three values must be non-empty, so the description is needed here even though only
        // the name caption carries an asterisk. For example, name "Bug" with an empty description
        // keeps the button disabled. A name of "  " enables it and is left to the validator.
        builder.AddComponentParameter(6, "Disabled",
            string.IsNullOrEmpty(_createDto.LabelName) || string.IsNullOrEmpty(_createDto.LabelDescription) || string.IsNullOrEmpty(_createDto.Colour));
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Create label")));
        builder.CloseComponent();
    }

    private async Task BackToPreviosStage() => await OnCancelClick.InvokeAsync();

    /// <summary>
    /// Runs on button click. It validates first, submits only when valid and a handler exists, and
    /// navigates away only after the handler reports success.
    /// </summary>
    private async Task CreateLabel()
    {
        if (_form is not null)
        {
            // Awaited so IsValid reflects the current field values rather than the last validation
            // pass.
            await _form!.Validate();
            if (_form.IsValid)
            {
                if (HandleSubmit is not null)
                {
                    if (await HandleSubmit(_createDto))
                    {
                        // Clears the fields before handing back, so the form starts empty if it is
                        // shown again.
                        await _form.ResetAsync();
                        await BackToPreviosStage();
                    }
                }
            }
            else
            {
                // Shows only the first error. If Errors is empty, the message ends after the
                // comma.
                SnackBar.ShowSnackBar($"Some validation failed, {_form.Errors.FirstOrDefault()}",
                    Severity.Error,
                    "mud-snackbar-location-top-center");
            }
        }
    }

    private void OnSelectedValueChanged(string value)
    {
        _createDto.Colour = value;
    }
}
