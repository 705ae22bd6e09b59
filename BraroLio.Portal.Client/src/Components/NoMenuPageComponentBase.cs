namespace BraroLio.Portal.Client.Components
{
    /// <summary>
    /// Base page for Client (Blazor WASM) pages without the menu in the website
    /// </summary>
    public class NoMenuPageComponentBase : AppPageComponentBase
    {
    }
}
