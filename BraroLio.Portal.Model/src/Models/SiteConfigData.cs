namespace BraroLio.Portal.Model.Models
{
    /// <summary>
    /// The configuration data that is utilised to plot the site data
    /// </summary>
    public class SiteConfigData
    {
        /// <summary>
        /// Each property is a sequence of rows, each row a sequence of strings. Any of them may be
        /// null.
        /// </summary>
        public IEnumerable<IEnumerable<string>>? Roles { get; set; }

        public IEnumerable<IEnumerable<string>>? Masters { get; set; }

        public IEnumerable<IEnumerable<string>>? Meters { get; set; }

        public IEnumerable<IEnumerable<string>>? MeterRegisters { get; set; }

        public IEnumerable<IEnumerable<string>>? DataStreams { get; set; }
    }
}
