/*
 * Configures a named comparison: its labels, how many accounts may be picked, and its chart
 * display settings.
 */
namespace BraroLio.Portal.Model.Models.DataServices
{
    public class CompareConfiguration
    {
        public string Name { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public int MaxAccountSelectionNumber { get; set; } = 2;
        public CompareDisplayDefinition Display = new CompareDisplayDefinition();

    }
}
