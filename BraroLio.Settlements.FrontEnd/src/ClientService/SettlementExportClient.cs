/*
 * Builds the export URLs of one organisation's settlement API from the base path given at
 * construction and sends them through the shared HTTP client service, returning its parsed
 * answers. The org is fixed for each instance. One call uses the case path beside /export rather
 * than under it.
 */
using Common.Interfaces;
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Settlements.FrontEnd.SharedModel.Requests;

namespace BraroLio.Settlements.FrontEnd.ClientService;

/// <summary>
/// Export file calls of the settlement client, under "{settlement api}/export". The paged requests
/// go as a body, since their filter item is not a plain value.
/// </summary>
public class SettlementExportClient : IExport
{
    private readonly IHttpClientService _httpClient;
    private readonly string _settlementApi;

    public SettlementExportClient(IHttpClientService httpClient, string settlementApi)
    {
        _httpClient = httpClient;
        _settlementApi = settlementApi;
    }

    public string Api => _settlementApi + "/export";

    /// <summary>
    /// A blank or whitespace code sends no query string, so the request carries no participant
    /// filter. Otherwise the code is escaped; for example "A B" becomes participantCode=A%20B.
    /// </summary>
    public async Task<PageResponse<ExportFileDto>> GetExportFiles(string participantCode)
    {
        var query = string.IsNullOrWhiteSpace(participantCode)
            ? string.Empty
            : "?participantCode=" + Uri.EscapeDataString(participantCode);
        return await _httpClient.GetAsync<PageResponse<ExportFileDto>>(Api + "/files" + query);
    }

    /// <summary>
    /// Addresses {settlement api}/case/{caseId}/export, not the /export base.
    /// </summary>
    public async Task<List<ExportDetail>> GetExportedFiles(int caseId)
    {
        return await _httpClient.GetAsync<List<ExportDetail>>($"{_settlementApi}/case/{caseId}/export");
    }

    public async Task<PageResponse<ExportDetail>> GetParticipantExportedFiles(int year, PageRequest<string> request)
    {
        return await _httpClient.PostAsync<PageRequest<string>, PageResponse<ExportDetail>>($"{Api}/{year}/files", request);
    }

    public async Task<PageResponse<ExportDetail>> ExportDetails(PageRequest<ExportDetailRequest> request)
    {
        return await _httpClient.PostAsync<PageRequest<ExportDetailRequest>, PageResponse<ExportDetail>>(Api + "/details", request);
    }

    /// <summary>
    /// The participant code is escaped as one path segment by SettlementWebClient.Segment, which
    /// turns null into an empty segment.
    /// </summary>
    public async Task<string> DownloadExportDetailFile(string participantCode, int exportDetailId)
    {
        return await _httpClient.GetAsync<string>(
            $"{_settlementApi}/participant/{SettlementWebClient.Segment(participantCode)}/export/detail/{exportDetailId}/file");
    }
}
