/*
 * Gives report access for one organisation: the base generic service supplies the list and entity
 * operations under the entity name "report", and the name indexer hands out a new
 * PortalReportInstance sharing the same HTTP client and organisation code.
 */
using System.Net.Http;
using Common.Interfaces;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    public class PortalReport :
        ClientEntityService<ReportDataDto, ReportUpdateDto, ReportUpdateDtoValidator, ReportUpdateDto, ReportUpdateDtoValidator, ReportQueryDto, QueryRequestValidator<ReportQueryDto>, ReportItemDto>,
        IReport
    {
        public PortalReport(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode) { }

        #region IReport Interface
        // Got an Report Instance by name
        public IReportInstance this[string name] => new PortalReportInstance(_httpClient, _orgCode, name);
        public override string EntityName => "report";

        #endregion
    }
}
