using BraroLio.Common.Enums;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Client.Service.Interfaces;

/// <summary>
/// Reads data from one server data provider (ProviderName) with the query values set on it.
/// </summary>
public interface IClientDataService
{
    string? Account { get; set; }
    string? Tou { get; set; }
    DateTime? FromDate { get; set; }
    DateTime? ToDate { get; set; }
    string? TimeZone { get; set; }
    string? Series { get; set; }
    string? Values { get; set; }
    DateTimePeriods? ResolutionPeriod { get; set; }
    int? ResolutionSize { get; set; }
    string ProviderName { get; set; }

    Task<DataResult> GetDataAsync(string org);

    Task<Stream> GetDataCsvAsync(string org);
}
