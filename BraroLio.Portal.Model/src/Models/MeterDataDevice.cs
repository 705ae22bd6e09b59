using System.ComponentModel.DataAnnotations;


namespace BraroLio.Portal.Model.Models
{
    /// <summary>
    /// One device channel for a site, with its reads. Reads defaults to empty, so flattening in
    /// MeterData never meets a null array.
    /// </summary>
    public class MeterDataDevice
    {
        public string Site { get; set; } = string.Empty;
        public string Channel { get; set; } = string.Empty;
        public string MeterSerial { get; set; } = string.Empty;
        public int MeterNumber { get; set; }
        public string MeterRegister { get; set; } = string.Empty;
        public MeterChannelType ChannelType { get; set; }
        public int IntervalMinutes { get; set; }
        public MeterDataUnit UnitOfMeasure { get; set; }
        public MeterReadType ReadType { get; set; }
        /// <summary>
        /// Held alongside UnitOfMeasure as a separate value. Setting one does not change the other.
        /// </summary>
        public MeterDataUnit OriginalUnitOfMeasure { get; set; }
        /// <summary>
        /// Holds the contextual meter reads for this device for the day
        /// </summary>
        public MeterDataRead[] Reads { get; set; } = [];
        /// <summary>
        /// Holds their meta data - blanket
        /// </summary>
        public Dictionary<string, object>? AdditionalInformation { get; set; }
    }
}
