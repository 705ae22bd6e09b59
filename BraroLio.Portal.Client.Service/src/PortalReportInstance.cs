/*
 * Wraps one named report in an organisation on top of the generic instance service, which supplies
 * the route and the data, update and delete calls.
 */
using Common.Interfaces;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    /// <summary>
    /// One report by name, "api/org/{org}/report/{name}"; running it posts to its "execute" route.
    /// </summary>
    public class PortalReportInstance : ClientEntityInstanceService<ReportDataDto, ReportUpdateDto, ReportUpdateDtoValidator>, IReportInstance
    {
        public PortalReportInstance(IHttpClientService httpClient, string orgCode, string reportName) : base(httpClient, orgCode, reportName)
        {
        }

        public override string EntityName => "report";

        public async Task<ReportDataDto> ExecuteAsync()
        {
            // The post sends no body, and the response is read as the report's data.
            return await HttpClient.PostAsync<ReportDataDto>(Api + "/execute");
        }

        public IReport ReportRuns => throw new NotImplementedException();
    }
}
