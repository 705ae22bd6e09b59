namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// One report of an org's external system.
/// </summary>
public interface IExternalReportInstance : IExternalInstance<ReportDataDto, ReportUpdateDto>
{
}
