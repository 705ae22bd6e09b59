/*
 * Declares the disposable data-access contract for settlement work: reading cases, profiles,
 * calendars, participants and export details; writing market tables streamed from a DbDataReader;
 * recording how each TransactionRecord was handled; and tracking exports by timestamp. Many table
 * writers sit beside a GetLast method for the same table that returns a DateTime. Most members
 * block, and a few return Tasks. Callers hold an IDisposable, so they should dispose the instance
 * when done.
 */
using System.Data.Common;
using Microsoft.Extensions.Logging;
using BraroLio.Portal.Model.Interface.ExternalData;
using BraroLio.Portal.Model.Models.ExternalOrgs;
using BraroLio.Settlements.Model.Entities;
using BraroLio.Settlements.Model.ViewModels;
using SettlementException = BraroLio.Settlements.Model.Entities.SettlementException;

namespace BraroLio.Settlements.Model.Interfaces
{
    public interface ISettlementDb : IDisposable
    {
        List<DailyProfile> GetDailyProfileTotals();
        List<CaseProfile> GetCaseProfiles(int caseId);
        List<RrpProfile> GetRrpProfiles(int caseId);
        List<UfeProfile> GetUfeProfiles(int caseId);
        List<CaseProfile> GetProfileData(DateTime fromdate, DateTime todate, string profile);
        List<SiteSwapContractMapping> GetSiteSwapContractMapping(int participantId);
        Case GetSettlementCase(int caseId);
        List<Case> GetDueCases(int participantId, DateOnly from, DateOnly todate);
        List<FileCase> GetSettlementCaseFiles(string org, int caseId);
        DateTime GetLastBillingCalendar();
        /// <summary>
        /// Each Write method takes a DbDataReader as its row source; the logger may be left out and
        /// then defaults to null.
        /// </summary>
        void WriteBillingCalendar(DbDataReader reader, ILogger? logger = null);
        DateTime GetLastSETLOCALAREAENERGY();
        void WriteSETLOCALAREAENERGY(DbDataReader reader, ILogger? logger = null);
        /// <summary>
        /// Unlike the writers around it, this one and the staging invoice writer have no matching
        /// GetLast method in this interface.
        /// </summary>
        void WriteTRADINGPRICE(DbDataReader reader, ILogger? logger = null);
        void WriteStagingTaldazaInvoiceLines(DbDataReader reader, ILogger? logger = null);
        DateTime GetLastTRANSMISSIONLOSSFACTOR();
        void WriteTRANSMISSIONLOSSFACTOR(DbDataReader reader, ILogger? logger = null);
        DateTime GetLastDLF();
        void WriteDLF(DbDataReader reader, ILogger? logger = null);
        DateTime GetLastBILLINGDAYTRK();
        void WriteBILLINGDAYTRK(DbDataReader reader, ILogger? logger = null);
        DateTime GetLastSETLOCALAREATNI();
        void WriteSETLOCALAREATNI(DbDataReader reader, ILogger? logger = null);
        DateTime GetLastGstTransactionType();
        void WriteGstTransactionType(DbDataReader reader, ILogger? logger = null);
        /// <summary>
        /// The Import methods take an org code and an IEmms source, require a non-optional logger,
        /// and report their outcome as a bool.
        /// </summary>
        bool ImportSetCpData(string org, IEmms emms, ILogger logger);
        bool ImportSetSmallGenData(string org, IEmms emms, ILogger logger);
        bool ImportBillingGstDetail(string org, IEmms emms, ILogger logger);
        DateTime GetLastDAYTRACK();
        void WriteDAYTRACK(DbDataReader reader, ILogger? logger = null);
        DateTime GetLastBILLINGRUNTRK();
        void WriteBILLINGRUNTRK(DbDataReader reader, ILogger? logger = null);
        /// <summary>
        /// These three record what happened to a TransactionRecord, each with a free-text reason or
        /// message, and return nothing.
        /// </summary>
        void SkipRecord(TransactionRecord record, string why);
        void ProcessRecord(TransactionRecord record, string message);
        void IgnoreRecord(TransactionRecord record, string why);
        /// <summary>
        /// Upload methods pair a TransactionRecord with its parsed CsvResult; only the level 3
        /// upload also demands a logger.
        /// </summary>
        void UploadLevel1Records(TransactionRecord record, CsvResult result);
        void UploadLevel2Records(TransactionRecord record, CsvResult result);
        void UploadLevel3Records(TransactionRecord record, CsvResult result, ILogger logger);
        void UploadProfile(TransactionRecord record, CsvResult result);

        int GetParticipantId(string participantCode);
        int RegisterMarketId(TransactionRecord record);
        IEnumerable<Lvl3NmiChannelMeterData> GetLvl3NmiChannelMeterData(string nmi, int settlementCase, int participantId);
        void CreateNewSettlementWeeks();
        void CreateCases();
        void UpdateCalendar();
        List<int> GetCasesForTniLoading();
        void LoadTniData(int caseId);
        void CheckLevel1And2DataLoad();
        List<int> GetCasesReadyToExport(string exportName, int participantId);
        List<string> GetSitesForACaseId(int caseId);
        List<SettlementNmiDay> GetCaseSiteDetails(int caseID, string site);
        List<ProfileData> GetProfile(string profileName, string areaName, DateTime from, DateTime to);
        List<Guid> GetTransactionsProcessed(DateTime lookback);
        /// <summary>
        /// Overload of GetProfile that is scoped to a settlement case and returns bare values as a
        /// decimal array instead of ProfileData rows.
        /// </summary>
        decimal[] GetProfile(int settlementCase, DateTime fromDate, DateTime toDate, string profileName,
            string areaName);
        void CleanBillingData(int settlementCase, int participantId);
        Threshold GetThreshold(string participant, string type);
        /// <summary>
        /// The generic export members are keyed by a row type T and a participant: GetNextTimeStamp
        /// takes a previous timestamp and a maxRows cap and may return null, GetRows accepts
        /// nullable bounds, and UpdateLastExported records file, case, notes and row count.
        /// </summary>
        DateTime GetLastExportedTimeStamp<T>(int participantid, ILogger logger);
        void UpdateLastExported<T>(string orgCode, int participantid, string url, string path, string fileName, DateTime? lastExportedimeStamp, int caseId, string notes, int rowCount);
        DateTime? GetNextTimeStamp<T>(int participantId, DateTime lastTimestamp, int maxRows, ILogger logger);
        IEnumerable<T> GetRows<T>(int participantId, int caseid, DateTime? fromTimeStamp, DateTime? toTimeStamp,
            ILogger log);
        SettlementOptions GetOptions(string org);
        List<string> GetOrgs();
        Entities.SettlementException GetException(int exceptionId);
        void CreateComparison();
        List<Participant> GetOrgParticipants(string orgCode);
        List<string> GetOrgParticipantCodes(string orgCode);
        List<ExportFile> GetGlobalExportFiles();
        List<ExportFile> GetParticipantExportFile(int participantId);
        Participant GetParticipant(int participantId);
        List<ExportDetail> GetCaseExportDetails(int caseId);
        List<ExportDetail> GetExportDetails(int participantId, DateTime fromdate, DateTime todate);
        bool SetCaseCheckCaseDataExported(int caseId);
        bool AddExportDetails(ExportDetail details);
        List<string> GetTaldazaInvoices(DateTime issuedFrom, DateTime issuedUntil);
        DbConnection GetConnection();
        bool CheckUpdateFtpConfigs(FtpConfig config);
        /// <summary>
        /// Six members return Tasks: GetCaseFinanceDetails, GetCaseCharges, GetCalendar,
        /// AddCaseFileUpload, GetCaseRevisionData and GetPrePrelimDaysToProcess; callers must await
        /// them.
        /// </summary>
        Task<List<CaseFinanceDetails>> GetCaseFinanceDetails(int settlementCase, int participantId);
        Task<List<Charge>> GetCaseCharges(int caseId);
        /// <summary>
        /// The Calendar result is nullable, so callers must handle a null.
        /// </summary>
        Task<Calendar?> GetCalendar(int year, int weekNo, int participantId);
        DateTime GetAemoCalendarMonthEnd(int participantId, int contractYear, int month);
        Task<bool> AddCaseFileUpload(CaseFileUpload file);
        void CleanLargeVelraniaDemandData(string site, DateOnly date);
        DateTime GetLastVelraniaDemandReadDate(int participantId);
        List<LargeVelraniaDemand> GetLargeVelraniaDemandData(int participantId, DateOnly fromDate, DateOnly toDate);
        Task<List<CaseRevisionData>> GetCaseRevisionData(int caseId);
        List<Case> GetPrePrelimCase(DateOnly date);
        Task<List<DateOnly>> GetPrePrelimDaysToProcess(int caseId, DateOnly startDate, DateOnly enddate);
    }
}
