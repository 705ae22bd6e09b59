using System.Text.Json.Serialization;

namespace BraroLio.Portal.Model.Models.DataServices
{
    /// <summary>
    /// Zero is NotConfigured, so a query with no status set is never mistaken for one ready to run.
    /// </summary>
    public enum DataViewQueryStatus
    {
        NotConfigured = 0,
        ReadyToRun = 1,
        Running = 2,
        Completed = 3,
        Error = 4,

        // Names the callers use for the members above.
        None = NotConfigured,
        New = NotConfigured,
        Unknown = NotConfigured,
        Ready = ReadyToRun,
        Executing = Running,
    }

    /// <summary>
    /// The default zero value ties a query to the main dataset's closing date range unless another
    /// source is chosen.
    /// </summary>
    public enum DateRangeSource
    {
        /// <summary>
        /// Closing date range of the main dataset
        /// </summary>
        MainDateRange = 0,
        /// <summary>
        /// Closing date range of the main dataset with the offset
        /// </summary>
        MainDateRangeWithOffset = 1,
        /// <summary>
        /// Independent date range
        /// </summary>
        IndependentDateRange = 2
    }
}
