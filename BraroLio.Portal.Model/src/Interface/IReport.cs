namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The reports of an org: listed, and picked by name to be run.
/// </summary>
public interface IReport
{
    IReportInstance this[string name] { get; }

    Task<QueryResult<ReportItemDto>> ListAsync(ReportQueryDto queryRequest);
}
