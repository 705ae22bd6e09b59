/*
 * Handle on one report, keyed by a reference string, that forwards data reads and updates to the
 * organisation's report service entry for that reference.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices;

public class ReportInstanceService : IReportInstance
{
	private readonly InternalContext _internalContext;
	/// <summary>
	/// Used unchanged as the indexer key on every call and not checked here.
	/// </summary>
	private readonly string _reference;

	public ReportInstanceService(string reference, InternalContext internalContext)
	{
		_internalContext = internalContext;
		_reference = reference;
	}

	/// <summary>
	/// Data and updates come from the organisation's report service, as the report list does.
	/// </summary>
	public Task<ReportDataDto> DataAsync() => _internalContext.OrgService.Report[_reference].DataAsync();

	/// <summary>
	/// The update item is passed through unchanged, and the report service's result is returned as
	/// is.
	/// </summary>
	public Task<ReportDataDto> UpdateAsync(ReportUpdateDto item) => _internalContext.OrgService.Report[_reference].UpdateAsync(item);

	public Task DeleteAsync() => throw new NotImplementedException();

	public Task<ReportDataDto> ExecuteAsync() => throw new NotImplementedException();

	public IReport ReportRuns => throw new NotImplementedException();
}
