/*
 * Declares the contract for a disposable settlement service, along with the check-code names it
 * uses. Most work is split between a finder, which returns case ids, sites or requests, and a
 * method that handles one of them, so callers loop over the results; for example,
 * GetCasesToPreProcess feeds PreProcessCase. In the RM17 methods, each result type is the next
 * method's input: RM17Request, then RM17RequestInfo, then RM17ResultInfo, then
 * RM17ProcessedResult. Only the upload, financial summary, file-upload and daily summary calls
 * return tasks; all the others are synchronous.
 */
namespace BraroLio.Settlements.Model.Interfaces;

using System;
using System.Collections.Generic;
using BraroLio.Portal.Model.Entities;
using CsvHelper.Configuration;
using BraroLio.Settlements.Model.Entities;
using Microsoft.Extensions.Logging;
using BraroLio.Portal.Model.Models.ExternalOrgs;
using System.IO;
using System.Threading.Tasks;


/// <summary>
/// unknown comes first, so it takes the value 0, which is what default(CheckCodeName) or an unset
/// field holds.
/// </summary>
public enum CheckCodeName
{
    unknown,
    AREAMISSING,
    BILLINGCALENDAR,
    BILLINGRUNTRK,
    BILLRUN,
    CASE2NMICONFIF,
    CASEAEMODOLLARS,
    CASEAEMOMWH,
    CASEBILLINGDOLLARS,
    CASEBILLINGMWH,
    CASEPERIOD,
    CHANNELCONFIGMISSING,
    CONFIGBILLING,
    CONFIGCUSTOMER,
    CONFIGMATCH,
    CONTRACTMISSING,
    DOLLARCOMPARE,
    INVOICERCVD,
    LATEST,
    LVL1TNIMETERDATA,
    LVL2NMIMETERDAYDATA,
    METERDATA,
    MISSCHANNEL,
    MISSKEYINFO,
    MWHCOMPARE,
    NMI_TOTALS,
    NMIAEMOMWH,
    NMIBILLDOLLARS,
    NMIBILLMWH,
    NMICONFIGURATION,
    PROCESSSTATUS,
    REVISIONS,
    RM17,
    RRPBAD,
    RRPCONFIG,
    SETDATA,
    STAGING,
    TLF,
    TNI_TOTALS,
    TNIAEMODOLLARS,
    TNIAEMOMWH,
    TNIBILLDOLLARS,
    TNIBILLMWH,
    TNIMISSING,
    TNIMWH,
    TOLERANCE,
    TRADINGPRICE,
    UFE,
    UFEBAD,
}

/// <summary>
/// Because the interface extends IDisposable, whoever obtains an implementation owns it and should
/// dispose of it, for example with a using block.
/// </summary>
public interface ISettlementService : IDisposable
{
    Case InitCase(int caseId, ILogger logger);
    /// <summary>
    /// The imports that take a string org run for one organisation, and the rest take no scope.
    /// Each import's logger is optional and defaults to null.
    /// </summary>
    void ImportBillingCalendar(ILogger log = null);
    void ImportLocalAreaEnergy(ILogger log = null);
    void ImportTradingPrice(ILogger log = null);
    void ImportTransmissionLossFactor(ILogger log = null);
    void ImportDLF(ILogger log = null);
    void ImportBillingDayTrk(ILogger log = null);
    void ImportBillingRunTrk(ILogger log = null);
    void ImportDayTrk(ILogger log = null);

    void ImportSetCpData(string org, ILogger log = null);
    void ImportLocalAreaTni(ILogger log = null);
    void ImportGstTransactionType(ILogger log = null);
    void ImportSetSmallGenData(string org, ILogger log = null);
    void ImportBillingGstDetail(string org, ILogger log = null);

    /// <summary>
    /// ProcessAemoTransaction takes a single TransactionRecord, so callers pass each item of this
    /// list to it in turn.
    /// </summary>
    List<TransactionRecord> GetAemoTransactions(ILogger logger);
    void ProcessAemoTransaction(TransactionRecord transaction, ILogger logger = null);


    void CreateNewSettlementWeeks();
    void CreateCases();
    void UpdateCalendar();

    List<Participant> GetOrgParticipants(string orgCode);
    List<string> GetOrgParticipantCodes(string orgCode);

    // preprocess methods

    List<int> GetCasesForAemoConfig(ILogger logger);
    /// <summary>
    /// These finders return case ids rather than cases, and each id is then passed to a per-case
    /// method that takes an int caseId.
    /// </summary>
    List<int> GetCasesForBillingConfig(ILogger logger);
    List<int> GetCasesPreProcessCompleted(ILogger logger);
    List<int> GetCasesReadyToProcessReconRawData(ILogger logger);
    void LoadRawReconciliationData(int caseId, ILogger logger);
    List<int> GetCasesToPreProcess(ILogger logger);
    void PreProcessCase(int caseId, ILogger logger);

    // export methods
    Participant GetParticipant(int participantId);
    List<ExportFile> GetGlobalExportFiles();
    List<ExportFile> GetParticipantExportFiles(int participantId);
    List<ExportDetail> GetCaseExportDetails(int caseId);
    List<ExportDetail> GetExportDetails(int participantId, DateOnly fromdate, DateOnly todate);
    bool SetCaseCheckCaseDataExported(int caseId);
    List<int> GetCasesReadyToExport(string exportName, int participantId);

    // revision methods
    void LoadBillingNmiData(int caseId, ILogger logger);
    List<int> GetCasesForTniLoading();
    void LoadTniData(int caseId);
    void CheckLevel1And2DataLoad();
    Case GetSettlementCase(int caseId);
    SettlementOptions GetOptions(string org);
    bool AddExportDetails(ExportDetail details);
    /// <summary>
    /// T appears in none of the parameters, so the compiler cannot infer it and every call must
    /// name the type argument explicitly.
    /// </summary>
    ExportResultModel ExportCaseData<T>(string org, string participantCode, int participantId, int caseid, FileExportType fileExportType, ILogger log, string prefix = null, string suffix = null);
    /// <summary>
    /// As with ExportCaseData, T must be given explicitly. The four trailing optional parameters
    /// all default to null, so a call may stop after log.
    /// </summary>
    ExportResultModel
    Export<T>(string org, string participantCode, int participantId, int caseid, FileExportType fileExportType, ILogger log, string exportName = null, string prefix = null, string suffix = null, DateTime? lastExportedTimestamp = null);
    RecalculateConfigOption GetRecalculateConfigOption(int? leadExceptionId);

    void CreateAemoConfig(int caseId, ILogger logger);
    List<string> GetSitesForCase(int caseId, ILogger logger);

    bool UpdateMeterDataStageCompleted(int caseId, ILogger logger);
    /// <summary>
    /// This returns NmiConfigRequest records, which are the input type of ProcessNmiConfigRequest;
    /// that method answers each one with a bool.
    /// </summary>
    List<NmiConfigRequest> GetSitesThatRequireConfig(int caseId, ILogger logger);
    bool ProcessNmiConfigRequest(NmiConfigRequest request, ILogger logger);

    bool CreateCaseConfiguration(int caseId, ILogger actLogger);

    bool ProcessSite(int caseId, string site, ILogger logger);

    List<RM17Request> GetRM17Requests(int caseId, ILogger logger);

    /// <summary>
    /// GetRM17RequestInfo and IssueRM17Request both turn an RM17Request into an RM17RequestInfo,
    /// the type that CheckRM17Request takes.
    /// </summary>
    RM17RequestInfo GetRM17RequestInfo(RM17Request request, ILogger logger);

    RM17RequestInfo IssueRM17Request(RM17Request request, ILogger logger);

    RM17ResultInfo CheckRM17Request(RM17RequestInfo request, ILogger logger);
    RM17ProcessedResult ProcessRM17(RM17ResultInfo request, ILogger logger);

    void FinaliseCase(int caseId, ILogger logger);

    bool ProcessPrePrelimDayMeterData(string org, string participantCode, int participantId, string site, int caseid, DateOnly date, ILogger log);

    void DropStageTable(int caseId, ILogger logger);

    /// <summary>
    /// reset defaults to false and checkName to null, so a call with only caseId and logger uses
    /// both defaults.
    /// </summary>
    SettlementCaseCheckResult PerformSettlementChecks(int caseId, ILogger logger, bool reset = false, string checkName = null);

    Task<string> UploadFileFromStreamAsync(string location, string fileName, Stream stream);

    Task<CaseFinancialSummary> GetCaseFinancialSummary(int caseId);

    Task<bool> AddCaseFileUpload(CaseFileUpload fileUpload);

    List<Case> GetDueCases(int participantId, DateOnly from,  DateOnly todate);
    List<DateOnly> GetLargeVelraniaDemaindExportPeriod(string org, int participantId, DateOnly todate, ILogger logger);

    List<string> GetParticipantSites();

    bool MergePrePrelimMeterData(string org, int participantid, int caseId);

    bool ExportLargeVelraniaDemandReport(string org, string participantCode, int participantId, DateOnly fromDate, DateOnly toDate, ILogger log = null);

    Task<List<DailyExportSummary>> GetExportDailySummary(int participantId, DateOnly date);

    int GetSettlementPeriod(DateOnly date);

    /// <summary>
    /// GetPrePrelimDaysToProcess returns DateOnly days within a range for one case, and each day
    /// matches the date parameter of ProcessPrePrelimDayMeterData.
    /// </summary>
    List<Case> GetPrePrelimCase(DateOnly date);
    List<DateOnly> GetPrePrelimDaysToProcess(int caseId, DateOnly startDate, DateOnly enddate);


    /// <summary>
    /// Because the record is nested in the interface, outside code names it
    /// ISettlementService.NmiConfigRequest. As a positional record it compares by value across its
    /// eight fields.
    /// </summary>
    public record NmiConfigRequest(string Org, int ParticipantId, string ParticipantCode,  int CaseId, int SettlementCase, DateTime StartDate, DateTime EndDate, string Site);

}
