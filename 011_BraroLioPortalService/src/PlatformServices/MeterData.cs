using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.OrgServices;

namespace BraroLio.Portal.Service.PlatformServices;

public class MeterData : IMeterData
{
    private readonly InternalContext _internalContext;
    private readonly MeterDataSource _meterDataSource;
    private readonly string _sourceName;

    internal MeterData(InternalContext internalContext, MeterDataSource meterDataSource, string sourceName)
    {
        _internalContext = internalContext;
        _meterDataSource = meterDataSource;
        _sourceName = sourceName;
    }

    public IMeterDataInstance this[string name] => new MeterDataInstance(_internalContext, _meterDataSource, _sourceName, name);
}
