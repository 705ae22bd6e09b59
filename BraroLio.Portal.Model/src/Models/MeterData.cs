namespace BraroLio.Portal.Model.Models
{
    /// <summary>
    /// Represents a class that holds meter data.
    /// </summary>
    public class MeterData
    {
        /// <summary>
        /// Flattens each Read with the Parent Device
        /// </summary>
        /// <returns>
        /// An enumerable of meter data reads with their corresponding device details.
        /// </returns>
        public IEnumerable<MeterDataDeviceRead> MeterDataDeviceReads()
        {
            // Gives one entry per read, paired with its device. A device with no reads adds
            // nothing. Evaluated lazily, so changes to Devices made before enumeration are seen.
            return Devices.SelectMany(x => x.Reads, (x, y) => new MeterDataDeviceRead { MeterDataDevice = x, MeterDataRead = y });
        }

        /// <summary>
        /// Gets or sets the array of meter data devices.
        /// </summary>
        /// <value>
        /// The array of meter data devices.
        /// </value>
        public MeterDataDevice[] Devices { get; set; } = [];
    }
}
