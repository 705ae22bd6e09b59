/*
 * External site instance that adds meter data by meter name and date range, a summary between two
 * dates, and a diagram that takes a storage provider.
 */
using BraroLio.Portal.Model.Models;

namespace BraroLio.Portal.Model.Interface;

public interface IExternalSiteInstance : IExternalInstance<SiteDataDto, SiteUpdateDto>
{
    Task<MeterData>  GetMeterDataAsync(string meterName, DateTime fromDate, DateTime toDate);

    Task<MeterData> GetMeterDataSummaryAsync(DateTime start,DateTime end);

    Task<DiagramDto> GetDiagram(IStorageProvider storageProvider);
}
