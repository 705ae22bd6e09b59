/*
 * Catches exceptions from its child content and decides what to show. A message about a missing
 * DOM element, or a failed fetch on a page whose address lacks "/Home", counts as non-fatal and
 * sets a flag that keeps the child content rendered. Any other exception adds error snackbars,
 * empties the stored list and recovers the boundary before the base handler runs. Rendering
 * checks, in order, for no exception, custom ErrorContent, the non-fatal flag, and otherwise a
 * full-height animation with an error heading.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Model.Enums;
namespace BraroLio.Portal.Controls.GeneralControls;

public class ErrorWrapper : ErrorBoundary
{
    /// <summary>
    /// Nothing in this class clears the flag, so once it is set it stays set for the component's
    /// lifetime.
    /// </summary>
    private bool _nonFatalException;
    
    [Inject]
    private ISnackbar Snackbar { get; set; }
    
    [Inject]
    protected NavigationManager NavManager { get; set; }
    
    /// <summary>
    /// Non-fatal exceptions pile up here until a fatal one arrives and Recover empties the list.
    /// </summary>
    private readonly List<Exception> _receivedExceptions = new();

    protected override Task OnErrorAsync(Exception exception)
    {
        _receivedExceptions.Add(exception);

        if (CheckIsNonFatalException(exception))
        {
            return base.OnErrorAsync(exception);
        }

        foreach (var v in _receivedExceptions)
        {
            Snackbar?.Add(exception.Message, Severity.Error);
        }
        // Clears the current exception so the child content renders again instead of the fallback.
        Recover();

        return base.OnErrorAsync(exception);
    }
    /// <summary>
    /// Private method that hides the base Recover, so calls inside this class also empty the
    /// exception list.
    /// </summary>
    private void Recover()
    {
        _receivedExceptions.Clear();
        base.Recover();
    }
    
    private bool CheckIsNonFatalException(Exception exception)
    {
        if (exception.Message.Contains("No DOM element with id"))
        {
            _nonFatalException = true;
            return true;
        }
        // This is a case-sensitive substring match on the whole address, so a path containing
        // "/home" in lower case does not count as home.
        var isHome = NavManager.Uri.Contains("/Home");
        if (exception.Message.Contains("Failed to fetch") && !isHome)
        {
            _nonFatalException = true;
            return true;
        }
        return false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // ErrorContent takes precedence over the non-fatal flag, so a caller's error template
        // shows even for ignored errors.
        if (CurrentException is null)
        {
            builder.AddContent(1, ChildContent);
        }
        else if (ErrorContent is not null)
        {
            builder.AddContent(2, ErrorContent(CurrentException));
        }
        else if (_nonFatalException)
        {
            builder.AddContent(3, ChildContent);
        }
        else
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", "width: 100%; height: 700px; display: flex; justify-content: center; align-items: center; flex-direction: column;");
            builder.OpenElement(6, "div");
            builder.AddMarkupContent(7, "<dotlottie-player src=\"https://lottie.host/abccf49b-02cb-46b3-a961-756680953771/odYI7w2WAF.lottie\" background=\"transparent\" speed=\"1\" style=\"width: 500px; height: 400px; margin: auto\" direction=\"1\" mode=\"normal\" loop autoplay></dotlottie-player>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "style", "text-align: center");
            builder.OpenComponent<AlsalioText>(10);
            builder.AddComponentParameter(11, "Typo", Typo.h4);
            builder.AddComponentParameter(12, "Color", Color.Primary);
            builder.AddComponentParameter(13, "FontWeight", (TextFontWeight?)TextFontWeight.Bold);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, "Oops! Something Went Wrong.")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
