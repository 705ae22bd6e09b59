namespace BraroLio.Portal.Client.Service.Models
{
    /// <summary>
    /// Chart data: a layout with a title and a list of named x/y traces.
    /// </summary>
    public class PlotDataConfiguration
    {
        public PlotLayout Layout { get; set; }
        /// <summary>
        /// Read-only list reference; traces are added to the existing list rather than replacing
        /// it.
        /// </summary>
        public List<PlotDataTrace> Traces { get; } = new List<PlotDataTrace>();
    }

    public class PlotDataTrace
    {
        /// <summary>
        /// The legend text.
        /// </summary>
        public string Name { get; set; } = String.Empty;

        /// <summary>
        /// The x axis 
        /// </summary>
        public object[] X { get; set; } = Array.Empty<object>();

        /// <summary>
        /// The y axis.
        /// </summary>
        public object[] Y { get; set; } = Array.Empty<object>();
    }

    public class PlotLayout
    {
        public string Title { get; set; } = String.Empty;
    }
}
