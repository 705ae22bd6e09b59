/*
 * Shows a piece of text in a dialog, indenting it when it looks like JSON and otherwise leaving it
 * unchanged. GetPrettyJson checks the first non-space character and hands only text starting with
 * { or [ to the parser. Submit closes the dialog with an Ok result of true.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;
using BraroLio.Settlements.FrontEnd.ClientService;
using Microsoft.AspNetCore.Authorization;

namespace BraroLio.Portal.Client.Pages.Admin.Replication.ReplicationTabs
{
    [Authorize]
    public partial class DiagShowCode
    {
        [CascadingParameter] private MudDialogInstance? MudDialog { get; set; }
        [Parameter]
        public string Code { get; set; } = string.Empty;

        /// <summary>
        /// When no dialog instance cascades in, the null check makes Submit do nothing.
        /// </summary>
        private void Submit() => MudDialog?.Close(DialogResult.Ok(true));

        private string GetPrettyJson(string code)
        {
            // Try to format as JSON if possible
            if (string.IsNullOrWhiteSpace(code)) return string.Empty;
            // If already looks like JSON, format it
            if (code.Trim().StartsWith("{") || code.Trim().StartsWith("["))
                return GetPrettyJsonFromJson(code);
            // Otherwise, just return the code as is
            return code;
        }
        private string GetPrettyJsonFromJson(string json)
        {
            try
            {
                using var doc = System.Text.Json.JsonDocument.Parse(json);
                return System.Text.Json.JsonSerializer.Serialize(doc, new System.Text.Json.JsonSerializerOptions { WriteIndented = true });
            }
            catch (Exception)
            {
                // Text that starts like JSON but fails to parse, such as "{abc", is shown as given
                // instead of throwing.
                return json;
            }
        }
    }
}
