using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices;

/// <summary>
/// Holds only the report name and context; nothing is resolved at construction.
/// </summary>
public class ReportInstanceService : IReportInstance
{
	private readonly InternalContext _internalContext;
	private readonly string _reference;

	public ReportInstanceService(string reference, InternalContext internalContext)
	{
		_internalContext = internalContext;
		_reference = reference;
	}
}
