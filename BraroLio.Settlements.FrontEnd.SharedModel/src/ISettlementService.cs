using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace BraroLio.Settlements.FrontEnd.SharedModel;

public interface ISettlementService
{
    IExport Export { get; }
    ISwapContracts Contracts { get; }

    /// <summary>
    /// Get a list of the participant codes available from the service
    /// </summary>
    /// <returns></returns>
    Task<List<string>> ParticipantCodes();

    /// <summary>
    /// calculates and returns a list of the settlements for a specified participant and year
    /// </summary>
    /// <param name="participant"></param>
    /// <param name="year"></param>
    /// <returns></returns>
    Task<List<CalendarItem>> GetSettlementsWeeks(string participant, int year=0);

    /// <summary>
    /// Cacluate for the specfied participant, year and week.
    /// </summary>
    /// <param name="participantCode"></param>
    /// <param name="year"></param>
    /// <param name="weekNo"></param>
    /// <returns></returns>
    Task<CalendarItem?> GetCalendarAsync(string participantCode, int year, int weekNo);

    /// <summary>
    /// Query the system for setting loaded in database for this instance
    /// </summary>
    /// <returns>Valid values from the server or default values</returns>
    Task<OrgOption> GetOrgOptions();

    /// <summary>
    /// This method will return a view of the requested case
    /// </summary>
    /// <param name="participantCode"></param>
    /// <param name="settlementCase"></param>
    /// <returns></returns>
    Task<CaseDataDto?> GetCaseAsync(string participantCode, int settlementCase);

    /// <summary>
    /// Looks a case up by its id, as an alternative to participant plus settlement case number.
    /// </summary>
    Task<CaseDataDto?> GetCaseAsync(int caseId);

    Task<List<ChargeSummaryDto>> GetCaseChargesSummary(int caseId);

    /// <summary>
    /// Get the TNI totals for this participant case. The TNI will have regional hierarchy related to settlement
    /// </summary>
    /// <param name="participantCode"></param>
    /// <param name="settlementCase"></param>
    /// <returns></returns>
    Task<List<CaseTniTotalDto>> GetCaseHierarchy(string participantCode, int settlementCase);


    /// <summary>
    /// One row per check, with any latest result joined in.
    /// </summary>
    Task<List<VwCaseCheckResultDto>> GetCaseChecks(int caseId);

    /// <summary>
    /// updates the export file row count by examining the number files per case for that participant in the export file
    /// </summary>
    /// <param name="year"></param>
    /// <param name="participantCode"></param>
    /// <returns></returns>
    Task UpdateParticipantExportFileRowCount( int year, string participantCode );

    /// <summary>
    /// This will remove the checks specfied excel and begin the tasks of processing the checks
    /// </summary>
    /// <param name="caseId"></param>
    /// <param name="resetAll"></param>
    /// <returns></returns>
    Task RecheckCase( int caseId, bool resetAll = false );

    /// <summary>
    /// fileType is a plain int code, and the stream is read by the service.
    /// </summary>
    Task UploadFile(string participantCode, int settlementCase, string name, Stream stream, int fileType);

    Task<List<CaseFileUploadDto>> GetCaseUploadedFiles(string participantCode, int settlementCase);

    Task<List<CaseFinanceDetailItemDto>> GetCaseFinanceData(string ParticipantCode, int settlementCase);

    Task<CaseDataDto> UpdateCaseAsync(CaseUpdateDto updateDto);

    /// <summary>
    /// get list jobs in the system by hub
    /// </summary>
    /// <returns></returns>
    Task<List<VJob>> GetJobs();

    /// <summary>
    /// Runs of a single named job.
    /// </summary>
    Task<List<VJob>> GetJobHistory( string jobName );

    /// <summary>
    /// startSequenceNum allows reading history after a known sequence number; 0 starts from the
    /// beginning.
    /// </summary>
    Task<List<JobHistoryListItemDto>> GetJobInstanceHistory( string hub, string instance, string executionId, int startSequenceNum = 0 );

    Task<VInstancesAllDto> GetJobInstanceDetail(string hub, string instance, string executionId);
}
