/*
 * Describes an uploaded file, with its category, name, URL, optional content stream, upload time
 * and size, and maps each upload category to a display label.
 */
namespace BraroLio.Settlements.FrontEnd.Models
{
    public static class UploadFileTypeExtensions
    {
        /// <summary>
        /// Any value without an arm, such as an int cast to UploadFileType outside the listed
        /// members, throws ArgumentOutOfRangeException instead of returning a label.
        /// </summary>
        public static string ToDisplayString(this UploadFileType type) =>
            type switch
            {
                UploadFileType.SettlementSummary => "Settlement Summary",
                UploadFileType.SettlementReconciliation => "Settlement Reconciliation",
                UploadFileType.SettlementFinanceSummary => "Settlement Finance Summary",
                UploadFileType.Other => "Other",
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null !)
            };
    }
    public class UploadFileModel
    {
        public UploadFileType Type { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
        public Stream? FileStream { get; set; }
        public DateTime Uploaded { get; set; }
        public int Size { get; set; }
    }
}
