/*
 * Hands out per-name meter data views: it keeps the internal context, the meter data source and a
 * source name from construction, and its string indexer combines them with the requested name into
 * a MeterDataInstance. Info describes the entity by name.
 */
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.OrgServices;

namespace BraroLio.Portal.Service.PlatformServices;

public class MeterData : IMeterData
{
    private readonly InternalContext _internalContext;
    private readonly MeterDataSource _meterDataSource;
    private readonly string _sourceName;

    /// <summary>
    /// Internal, so only code in this assembly can create it; the three values are stored as given
    /// and reused for every instance the indexer builds.
    /// </summary>
    internal MeterData(InternalContext internalContext, MeterDataSource meterDataSource, string sourceName)
    {
        _internalContext = internalContext;
        _meterDataSource = meterDataSource;
        _sourceName = sourceName;
    }

    /// <summary>
    /// Each lookup builds a new MeterDataInstance, so looking up the same name twice gives two
    /// separate objects built from the same context, source and source name; nothing is cached
    /// here.
    /// </summary>
    public IMeterDataInstance this[string name] => new MeterDataInstance(_internalContext, _meterDataSource, _sourceName, name);

    public IMeterDataInstance this[int id] => throw new NotImplementedException();
    public Task<MeterDataDataDto> CreateAsync(MeterDataUpdateDto item) => throw new NotImplementedException();
    public Task<QueryResult<MeterDataItemDto>> ListAsync() => throw new NotImplementedException();
    public Task<QueryResult<MeterDataItemDto>> ListAsync(MeterDataQueryDto queryRequest) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(MeterDataQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(MeterDataQueryDto query, string? format) => throw new NotImplementedException();
    /// <summary>
    /// A new MetaData is built on each call, with only EntityName set.
    /// </summary>
    public MetaData Info() => new() { EntityName = "MeterData" };
    public Task<TreeQueryResult<MeterDataNodeDto>> HierarchyAsync() => throw new NotImplementedException();
    public Task<TreeQueryResult<MeterDataNodeDto>> HierarchyAsync(MeterDataQueryDto queryRequest) => throw new NotImplementedException();
    public Task<PortalFileDataDto> ProcessUploadAsync(PortalFileDataDto portalFileData) => throw new NotImplementedException();
    public Task<PortalFileDataDto> ProcessUploadAsync(string data) => throw new NotImplementedException();
    public Task<PortalFileDataDto> ProcessUploadAsync(string data, string filename) => throw new NotImplementedException();
    public Task<PortalFileDataDto> ProcessUploadAsync(string data, string filename, string format) => throw new NotImplementedException();
    public Task<List<MeterDataAvailability>> AvailabilityAsync() => throw new NotImplementedException();
    public Task<List<MeterDataAvailability>> AvailabilityAsync(DateTime fromDate, DateTime toDate) => throw new NotImplementedException();
    public Task<MeterDataRefreshResult> RefreshAsync(DateTime utcTimeStamp) => throw new NotImplementedException();
}
