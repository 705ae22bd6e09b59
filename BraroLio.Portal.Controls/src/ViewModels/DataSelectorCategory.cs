/*
 * Groups DataReportInfo items under one category name; Items stays null until assigned.
 */
namespace BraroLio.Portal.Controls.ViewModels
{
    public class DataSelectorCategory
    {
        public string Category { get; set; } = string.Empty;
        public IEnumerable<DataReportInfo> Items { get; set; }
    }
}
