/*
 * External report entity that lists report items for a query and indexes instances by name.
 */
namespace BraroLio.Portal.Model.Interface
{
    public interface IExternalReport : IExternalOrgEntity
    {
        Task<QueryResult<ReportItemDto>> ListAsync(ReportQueryDto queryRequest);

        IExternalReportInstance this[string name] { get; }
    }
}
