/*
 * Report instance that executes to return report data and exposes report runs.
 */
namespace BraroLio.Portal.Model.Interface
{
    public interface IReportInstance: IEntityInstance<ReportDataDto, ReportUpdateDto>
    {
        Task<ReportDataDto> ExecuteAsync();
        
        IReport ReportRuns { get; }
    }
}
