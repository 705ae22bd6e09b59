/*
 * Copies text to the clipboard by calling the browser's navigator.clipboard.writeText through JS
 * interop.
 */
using Microsoft.JSInterop;

namespace BraroLio.Portal.Client.ViewModel.General;

public class PortalClipboardService
{
    private readonly IJSRuntime _jsInterop;
    public PortalClipboardService(IJSRuntime jsInterop)
    {
        _jsInterop = jsInterop;
    }
    /// <summary>
    /// Completes when the browser call does; if the JavaScript call fails, the awaited task throws.
    /// </summary>
    public async Task CopyToClipboard(string text)
    {
        await _jsInterop.InvokeVoidAsync("navigator.clipboard.writeText", text);
    }
}
