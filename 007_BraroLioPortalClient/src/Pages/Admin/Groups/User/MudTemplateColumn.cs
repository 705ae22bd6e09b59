using MudBlazor;

namespace BraroLio.Portal.Client.Pages.Admin.Groups.User
{
    /// <summary>
    /// The data-grid template column under the name the group markup uses: MudBlazor's
    /// TemplateColumn.
    /// </summary>
    public class MudTemplateColumn<T> : TemplateColumn<T>
    {
    }
}
