/*
 * Builds each settlement URL of one organisation from the org code given at construction and sends
 * it through the shared HTTP client service, returning the parsed answer. The constructor creates
 * the export and swap contract clients with this client's base path, so all three address the same
 * org and share one HTTP client. Text values that go into a path, such as participant codes, job
 * names and job ids, pass through Segment, while numbers go in as they are. Two helpers build the
 * participant-case and job-instance prefixes, so every call on them uses the same path.
 */
using System.Globalization;
using Common.Interfaces;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.ClientService;

/// <summary>
/// Settlement calls for one organisation over the portal's web API, under
/// "api/org/{orgCode}/settlement". Export and Contracts share the same client and org.
/// </summary>
public class SettlementWebClient : ISettlementService
{
    private readonly IHttpClientService _httpClient;
    private readonly string _orgCode;

    public SettlementWebClient(IHttpClientService httpClient, string orgCode)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
        // Api reads _orgCode, so _orgCode is assigned first. The sub-clients copy the base path
        // once.
        Export = new SettlementExportClient(httpClient, Api);
        Contracts = new SettlementSwapContractsClient(httpClient, Api);
    }

    public string Api => "api/org/" + _orgCode + "/settlement";

    public IExport Export { get; }
    public ISwapContracts Contracts { get; }

    /// <summary>
    /// Escapes one path segment with Uri.EscapeDataString, so a slash or space in a code cannot
    /// split the path; for example "AB/1" becomes AB%2F1. Null becomes an empty segment.
    /// </summary>
    internal static string Segment(string value) => Uri.EscapeDataString(value ?? string.Empty);

    /// <summary>
    /// Shared prefix for calls on one case of one participant; for example code X and case 4 give
    /// {Api}/participant/X/case/4.
    /// </summary>
    private string ParticipantCase(string participantCode, int settlementCase) =>
        $"{Api}/participant/{Segment(participantCode)}/case/{settlementCase}";

    public async Task<List<string>> ParticipantCodes()
    {
        return await _httpClient.GetAsync<List<string>>(Api + "/participant");
    }

    /// <summary>
    /// year defaults to 0 and is always sent, so the query carries year=0 when no year is given.
    /// </summary>
    public async Task<List<CalendarItem>> GetSettlementsWeeks(string participant, int year = 0)
    {
        return await _httpClient.GetAsync<List<CalendarItem>>(
            $"{Api}/participant/{Segment(participant)}/weeks?year={year}");
    }

    public async Task<CalendarItem?> GetCalendarAsync(string participantCode, int year, int weekNo)
    {
        return await _httpClient.GetAsync<CalendarItem?>(
            $"{Api}/participant/{Segment(participantCode)}/calendar/{year}/{weekNo}");
    }

    public async Task<OrgOption> GetOrgOptions()
    {
        return await _httpClient.GetAsync<OrgOption>(Api + "/options");
    }

    /// <summary>
    /// The two overloads reach a case either through its participant and case number or directly by
    /// its case id.
    /// </summary>
    public async Task<CaseDataDto?> GetCaseAsync(string participantCode, int settlementCase)
    {
        return await _httpClient.GetAsync<CaseDataDto?>(ParticipantCase(participantCode, settlementCase));
    }

    public async Task<CaseDataDto?> GetCaseAsync(int caseId)
    {
        return await _httpClient.GetAsync<CaseDataDto?>($"{Api}/case/{caseId}");
    }

    public async Task<List<ChargeSummaryDto>> GetCaseChargesSummary(int caseId)
    {
        return await _httpClient.GetAsync<List<ChargeSummaryDto>>($"{Api}/case/{caseId}/charges/summary");
    }

    public async Task<List<CaseTniTotalDto>> GetCaseHierarchy(string participantCode, int settlementCase)
    {
        return await _httpClient.GetAsync<List<CaseTniTotalDto>>(
            ParticipantCase(participantCode, settlementCase) + "/hierarchy");
    }

    public async Task<List<VwCaseCheckResultDto>> GetCaseChecks(int caseId)
    {
        return await _httpClient.GetAsync<List<VwCaseCheckResultDto>>($"{Api}/case/{caseId}/checks");
    }

    public async Task UpdateParticipantExportFileRowCount(int year, string participantCode)
    {
        await _httpClient.PostAsync($"{Api}/participant/{Segment(participantCode)}/export/{year}/rowcount");
    }

    /// <summary>
    /// resetAll goes in the query as True or False.
    /// </summary>
    public async Task RecheckCase(int caseId, bool resetAll = false)
    {
        await _httpClient.PostAsync($"{Api}/case/{caseId}/recheck?resetAll={resetAll}");
    }

    /// <summary>
    /// Sends the stream as one multipart form with the file name and the file type code.
    /// </summary>
    public async Task UploadFile(string participantCode, int settlementCase, string name, Stream stream, int fileType)
    {
        // The form has three parts: the name, the file type as an invariant-culture number, and
        // the stream under "file". The stream's file name is the name, or "file" when the name is
        // null. Disposing the content at the end of the method also disposes the StreamContent
        // and, through it, the caller's stream.
        using var content = new MultipartFormDataContent
        {
            { new StringContent(name ?? string.Empty), "name" },
            { new StringContent(fileType.ToString(CultureInfo.InvariantCulture)), "fileType" },
            { new StreamContent(stream), "file", name ?? "file" }
        };
        // The upload answer is parsed as CaseFileUploadDto and not returned.
        await _httpClient.PostFileAsync<CaseFileUploadDto>(ParticipantCase(participantCode, settlementCase) + "/file", content);
    }

    public async Task<List<CaseFileUploadDto>> GetCaseUploadedFiles(string participantCode, int settlementCase)
    {
        return await _httpClient.GetAsync<List<CaseFileUploadDto>>(
            ParticipantCase(participantCode, settlementCase) + "/file");
    }

    public async Task<List<CaseFinanceDetailItemDto>> GetCaseFinanceData(string ParticipantCode, int settlementCase)
    {
        return await _httpClient.GetAsync<List<CaseFinanceDetailItemDto>>(
            ParticipantCase(ParticipantCode, settlementCase) + "/finance");
    }

    public async Task<CaseDataDto> UpdateCaseAsync(CaseUpdateDto updateDto)
    {
        return await _httpClient.PutAsync<CaseUpdateDto, CaseDataDto>($"{Api}/case", updateDto);
    }

    public async Task<List<VJob>> GetJobs()
    {
        return await _httpClient.GetAsync<List<VJob>>(Api + "/job");
    }

    public async Task<List<VJob>> GetJobHistory(string jobName)
    {
        return await _httpClient.GetAsync<List<VJob>>($"{Api}/job/{Segment(jobName)}/history");
    }

    /// <summary>
    /// startSequenceNum defaults to 0 and is always sent in the query.
    /// </summary>
    public async Task<List<JobHistoryListItemDto>> GetJobInstanceHistory(string hub, string instance, string executionId,
        int startSequenceNum = 0)
    {
        return await _httpClient.GetAsync<List<JobHistoryListItemDto>>(
            $"{JobInstance(hub, instance, executionId)}/history?startSequenceNum={startSequenceNum}");
    }

    public async Task<VInstancesAllDto> GetJobInstanceDetail(string hub, string instance, string executionId)
    {
        return await _httpClient.GetAsync<VInstancesAllDto>(JobInstance(hub, instance, executionId));
    }

    /// <summary>
    /// Hub, instance and execution id each go in as an escaped segment, giving
    /// {Api}/job/{hub}/{instance}/{executionId}.
    /// </summary>
    private string JobInstance(string hub, string instance, string executionId) =>
        $"{Api}/job/{Segment(hub)}/{Segment(instance)}/{Segment(executionId)}";
}
