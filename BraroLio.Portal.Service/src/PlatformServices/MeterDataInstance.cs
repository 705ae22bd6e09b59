/*
 * Stands for one named meter within a named source of a meter data source. It holds the context
 * and both names only to pass them on. Each access to DataPoints builds a new DataPoints object
 * from those four values.
 */
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.OrgServices;

namespace BraroLio.Portal.Service.PlatformServices;

public class MeterDataInstance : IMeterDataInstance
{
    private readonly InternalContext _internalContext;
    private readonly MeterDataSource _meterDataSource;
    private readonly string _sourceName;
    private readonly string _meterName;

    internal MeterDataInstance(InternalContext internalContext, MeterDataSource meterDataSource, string sourceName,
        string meterName)
    {
        _internalContext = internalContext;
        _meterDataSource = meterDataSource;
        _sourceName = sourceName;
        _meterName = meterName;
    }

    /// <summary>
    /// Nothing is cached, so every read returns a separate object over the same context, source and
    /// names.
    /// </summary>
    public IDataPoint DataPoints => new DataPoints(_internalContext, _meterDataSource, _sourceName, _meterName);

    public Task<MeterDataDataDto> DataAsync() => throw new NotImplementedException();
    public Task<MeterDataDataDto> UpdateAsync(MeterDataUpdateDto item) => throw new NotImplementedException();
    public Task DeleteAsync() => throw new NotImplementedException();
}
