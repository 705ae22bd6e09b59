/*
 * Shows an exception as a dense red alert. Clicking the alert can open a popover table with its
 * title, status, type, message, reference code, ID and source. Assigning Exception, directly or
 * through X during parameter setting, stores it, creates a new time-based reference number and
 * requests a render. While Exception is null nothing is drawn. Title, status and ID are filled
 * only for an AlsalioApiException. The reference number is displayed in base 36 through Encode.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BraroLio.Common.Exceptions;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioException : ComponentBase
{
    /// <summary>
    /// When false, clicking the alert leaves the popover closed, because ShowMoreErrorInfo only
    /// sets _isOpen when this is true.
    /// </summary>
    [Parameter]
    public bool ShowDetail { get; set; } = true;

    private Exception? _exception;
    private bool _isOpen;
    /// <summary>
    /// Regenerated on every Exception assignment, even when the same exception object is set again.
    /// </summary>
    private long _tracker;
    /// <summary>
    /// Digits for base 36; each character's index is its digit value, so 'A' is 10 and 'Z' is 35.
    /// </summary>
    private const string CharList = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    private const string HeaderCellStyle = "border:solid white 2px; padding:4px;  text-align:right; font:bold";
    private const string ValueCellStyle = "border:solid white 2px; padding:4px;  text-align:Left; font:normal";
    [Parameter]
    public Exception? X { get; set; }
    /// <summary>
    /// Only a non-null X is copied, so clearing X leaves the last exception displayed. Each
    /// parameter pass with a non-null X also produces a fresh tracker.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (X != null)
        {
            Exception = X;
        }
    }
    public Exception? Exception
    {
        get => _exception;
        set
        {
            _exception = value;
            _tracker = GenerateANewTracker();
            StateHasChanged();
        }
    }
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Returning before any frame is added renders neither the alert nor the popover.
        if (Exception == null)
        {
            return;
        }

        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "style", "position:relative");

        __builder.OpenComponent<global::MudBlazor.MudAlert>(2);
        __builder.AddComponentParameter(3, "Severity", global::MudBlazor.Severity.Error);
        __builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowMoreErrorInfo));
        __builder.AddComponentParameter(5, "Variant", global::MudBlazor.Variant.Filled);
        __builder.AddComponentParameter(6, "Dense", true);
        __builder.AddAttribute(7, "ChildContent", (RenderFragment)(alert => alert.AddContent(8, GetExceptionMessage())));
        __builder.CloseComponent();

        __builder.OpenComponent<global::MudBlazor.MudPopover>(9);
        __builder.AddComponentParameter(10, "Open", _isOpen);
        __builder.AddComponentParameter(11, "Fixed", true);
        __builder.AddComponentParameter(12, "Class", "pa-4");
        __builder.AddAttribute(13, "ChildContent", (RenderFragment)(popover =>
        {
            popover.OpenComponent<global::MudBlazor.MudPaper>(0);
            popover.AddComponentParameter(1, "Elevation", 5);
            popover.AddComponentParameter(2, "MinWidth", "200px");
            popover.AddComponentParameter(3, "MinHeight", "200px");
            popover.AddAttribute(4, "ChildContent", (RenderFragment)BuildDetails);
            popover.CloseComponent();
        }));
        __builder.CloseComponent();

        __builder.CloseElement();
    }
    private void BuildDetails(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "table");
        builder.AddAttribute(1, "border", "1");
        builder.AddAttribute(2, "Style", $"color:{(global::MudBlazor.Colors.Shades.White)}; background:{(global::MudBlazor.Colors.Red.Darken4)}; border-collapse: collapse ");
        builder.OpenElement(3, "tbody");
        builder.AddAttribute(4, "style", "border:solid white 2px; ");
        AddDetailRow(builder, 5, "Title", GetTitle());
        AddDetailRow(builder, 6, "Status", GetCode());
        AddDetailRow(builder, 7, "Type", GetExType());
        AddDetailRow(builder, 8, "Message", GetExceptionMessage());
        AddDetailRow(builder, 9, "Ref", GetTracker());
        AddDetailRow(builder, 10, "ID", GetId());
        AddDetailRow(builder, 11, "Source", _exception?.Source);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<global::MudBlazor.MudButton>(12);
        builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleOpen));
        builder.AddComponentParameter(14, "Class", "ml-auto mr-n3 mb-1");
        builder.AddComponentParameter(15, "Color", global::MudBlazor.Color.Error);
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(button => button.AddContent(17, "Close")));
        builder.CloseComponent();
    }
    /// <summary>
    /// OpenRegion gives each row its own sequence space, so every row can reuse the inner numbers 0
    /// to 6. The outer sequence argument is what tells the rows apart.
    /// </summary>
    private static void AddDetailRow(RenderTreeBuilder builder, int sequence, string header, object? value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "th");
        builder.AddAttribute(2, "style", HeaderCellStyle);
        builder.AddContent(3, header);
        builder.CloseElement();
        builder.OpenElement(4, "td");
        builder.AddAttribute(5, "style", ValueCellStyle);
        // A null value, such as a missing Source, leaves the cell empty.
        builder.AddContent(6, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
    private string GetExceptionMessage()
    {
        if (Exception == null)
        {
            return "";
        }
        return Exception.Message;
    }
    private string GetExType()
    {
        if (Exception == null)
        {
            return "";
        }
        return Exception.GetType().ToString();
    }

    private string GetTracker()
    {
        if (Exception == null)
        {
            return "";
        }
        return Encode(_tracker);
    }
    private string GetTitle()
    {
        // Only a AlsalioApiException supplies a title, taken from its ErrorModel. Any other
        // exception type, or a null title, gives an empty cell.
        return Exception is AlsalioApiException
            ? (Exception as AlsalioApiException)?.ErrorModel.Title ??
              string.Empty
            : "";
    }
    private string GetCode()
    {
        return Exception is AlsalioApiException apiException ? apiException.ErrorModel.StatusCode.ToString() : "";
    }
    private string GetId()
    {
        return Exception is AlsalioApiException apiException ? apiException.ErrorModel.Id.ToString() : "";
    }
    private void ShowMoreErrorInfo()
    {
        if (ShowDetail)
        {
            _isOpen = true;
        }
    }
    private void ToggleOpen() => _isOpen = !_isOpen;
    /// <summary>
    /// Fourteen digits run from a two-digit year down to hundredths of a second in local time and
    /// are parsed as one number. Two assignments within the same hundredth get the same tracker.
    /// </summary>
    private long GenerateANewTracker() => long.Parse(DateTime.Now.ToString("yyMMddHHmmssff"));
    /// <summary>
    /// Emits base-36 digits, most significant first. Negative input is clamped to zero, and zero
    /// gives an empty string because the loop never runs. Example: 1296 gives remainders 0, 0, 1,
    /// so the result is "100".
    /// </summary>
    public static string Encode(long input)
    {
        if (input < 0) input = 0;
        var charArray = CharList.ToCharArray();
        var result = new Stack<char>();
        while (input != 0)
        {
            // Remainders come out least significant first. Stack.ToArray returns them in pop
            // order, so the string reads most significant first.
            result.Push(charArray[input % 36]);
            input /= 36;
        }
        return new string(result.ToArray());
    }
}
