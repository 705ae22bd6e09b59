/*
 * Declares a provider that turns a string-keyed parameter map into a dashboard model
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Models.Dashboards;

namespace BraroLio.Portal.Model.Interface.Data
{
    public interface IDataProvider
    {
        Task<BaseDashboardModel> Execute(Dictionary<string, string> parameters);
    }
}
