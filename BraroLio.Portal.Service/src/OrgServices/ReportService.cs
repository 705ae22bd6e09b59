/*
 * Report entry point that creates per-reference handles and forwards list queries to the
 * organisation's report service.
 */
using System.Threading.Tasks;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices;

public class ReportService : IReport
{
	private readonly InternalContext _internalContext;
	public ReportService(InternalContext internalContext)
	{
		_internalContext = internalContext;
	}

	public IReportInstance this[string name]
	{
		// A new handle on each access; no lookup happens here, so an unknown name is not caught at
		// this point.
		get { return new ReportInstanceService(name, _internalContext); }
	}

	public async Task<QueryResult<ReportItemDto>> ListAsync(ReportQueryDto queryRequest)
	{
		return await _internalContext.OrgService.Report.ListAsync(queryRequest);
	}
}
