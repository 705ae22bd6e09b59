namespace BraroLio.Portal.Model.Models.DataServices
{
    public class CompareDisplayDefinition
    {
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// If set, this epxects an entity name in the data source to process and display
        /// </summary>
        public string Target { get; set; } = string.Empty;

        /// <summary>
        /// When nothing is set, the X axis is taken from a column named ReadDate, so data without
        /// that column needs this set explicitly.
        /// </summary>
        public string XAxisFrom { get; set; } = "ReadDate";

        public string? Category { get; set; }
        public string? Series { get; set; }
        public string? Value { get; set; }

        public string YAxisTitle { get; set; } = string.Empty;

        public string XAxisTitle { get; set; } = string.Empty;

        public bool RangeSlider { get; set; } = false;

        /// <summary>
        /// Each line is optional; null means that line is not drawn.
        /// </summary>
        public SubPlotLineAttributes? AddHorizontalLine { get; set; }
        public SubPlotLineAttributes? AddVerticalLine { get; set; }

        //Text representation of Number[]
        public string? YRange { get; set; }

        public string? LineShape { get; set; }
        public string? OnYAxis { get; set; }

    }
}
