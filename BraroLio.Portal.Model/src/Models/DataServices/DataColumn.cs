/*
 * Names a data column with an optional format and profiling analysis.
 */
namespace BraroLio.Portal.Model.Models.DataServices
{
    public record DataColumn(string Name)
    {
        public string? Format { get; set; }

        public ColumnAnalysis? Analysis { get; set; }
    }
}
