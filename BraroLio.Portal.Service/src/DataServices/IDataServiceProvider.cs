/*
 * Describes a data service: its Name and CnString, flags for which inputs it requires (auth,
 * account, active account, date range, category, series, value), whether it is multi-series, its
 * parameters, a verify step and a replaceable security function.
 */
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Service.DataServices;

public interface IDataServiceProvider
{
    string Name { get; }
    string CnString { get; }
    bool AuthRequired { get; }
    bool AccountRequired { get; }
    bool ActiveAccountRequired { get; }
    bool DateRangeRequired { get; }
    DataServiceRegister Parent { get; set; }
    bool CategoryRequired { get; }
    bool SeriesRequired { get; }
    bool ValueRequired { get; }
    bool MultiSeries { get; }
    void VerifyDataService();
    Func<SecurityRequest, SecurityResponse> DefaultSecurityProvider { get; set; }
    DataService DataService { get; }
    List<DataParameter> Parameters { get; }
}
