/*
 * Meter data entity that also supports hierarchy queries and file upload. It reports data
 * availability overall or for a date range and refreshes from a UTC timestamp, and its instances
 * expose data points.
 */
namespace BraroLio.Portal.Model.Interface;

public interface IMeterData : IEntity<IMeterDataInstance, MeterDataDataDto, MeterDataUpdateDto, MeterDataQueryDto, MeterDataItemDto>, IEntityHierarchy<MeterDataNodeDto, MeterDataQueryDto>, IFileUpload
{
    Task<List<MeterDataAvailability>> AvailabilityAsync();

    Task<List<MeterDataAvailability>> AvailabilityAsync(DateTime fromDate, DateTime toDate);

    Task<MeterDataRefreshResult> RefreshAsync(DateTime utcTimeStamp);
}

public interface IMeterDataInstance : IEntityInstance<MeterDataDataDto, MeterDataUpdateDto>
{
    IDataPoint DataPoints { get; }
}
