using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Models
{
    public class MeterDataRead
    {
        public DateTime ReadDateTime { get; set; }
        public decimal Value { get; set; }
        public decimal Index { get; set; }
        public decimal IndexEnd { get; set; }
        /// <summary>
        /// Rounded to 6 decimal places. For example, IndexEnd 1250.1234567 and Index 1200 give
        /// 50.123457.
        /// </summary>
        public decimal IndexDiff { get { return Math.Round((this.IndexEnd - this.Index), 6); } }
        /// <summary>
        /// Value per index unit, rounded to 1 decimal place. It is 0 when the index did not move,
        /// which avoids a divide by zero. Midpoints round to even: Value 112.5 over IndexDiff 50
        /// gives 2.25, which becomes 2.2.
        /// </summary>
        public decimal Mult { get { return (this.IndexDiff == 0) ? 0 : Math.Round(this.Value / this.IndexDiff, 1); } }
        /// <summary>
        /// Drives IsEstimated. Any code other than Actual or Null counts as estimated.
        /// </summary>
        public ReadQuality QualityCode { get; set; }
        /// <summary>
        /// Actually a boolean that indicates it is estimated
        /// </summary>
        public int Reason { get; set; }
        /// <summary>
        /// Actually another bool that indicates it was manually entered
        /// </summary>
        public int Method { get; set; }
        public Tou Tou { get; set; }
        /// <summary>
        /// Indicates if it is estimated or not
        /// </summary>
        public bool IsEstimated { get { return (this.QualityCode != ReadQuality.Actual && this.QualityCode != ReadQuality.Null); } }
        /// <summary>
        /// Last updated date and time utc
        /// </summary>
        public DateTime LastUpdated { get; set; }
        /// <summary>
        /// blanket object
        /// </summary>
        public Dictionary<string, object>? Additional { get; set; }
    }

    /// <summary>
    /// Meter Data Device with Reads. This removes the array on the object.
    /// </summary>
    public class MeterDataDeviceRead
    {
        /// <summary>
        /// Device details
        /// </summary>
        public MeterDataDevice? MeterDataDevice { get; set; }
        /// <summary>
        /// The read
        /// </summary>
        public MeterDataRead? MeterDataRead { get; set; }
    }
}
