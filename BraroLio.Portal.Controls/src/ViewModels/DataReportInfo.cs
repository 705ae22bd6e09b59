using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Controls.ViewModels
{
    /// <summary>
    /// One report entry of the data report selector: its card, where it leads and what it shows.
    /// </summary>
    public class DataReportInfo
    {
        public string Category { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string AdditionalInformation { get; set; } = string.Empty;
        public string Icon { get; set; } = string.Empty;
        public string Image { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
        public RenderFragment? PageContent { get; set; }
        public Action? OnClickProcess { get; set; }
    }
}
