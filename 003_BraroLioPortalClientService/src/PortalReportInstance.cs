using Common.Interfaces;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    /// <summary>
    /// Report instance handle; the constructor keeps none of its arguments, so an instance carries
    /// no state.
    /// </summary>
    public class PortalReportInstance : IReportInstance
    {
        public PortalReportInstance(IHttpClientService httpClient, string orgCode, string reportName)
        {
        }
    }
}
