/*
 * Declares two enums with explicit integer values: MarketTransactionType for two market
 * transaction kinds and ReportType for thirteen report kinds numbered 0 to 12.
 */
using System.Text.Json.Serialization;

namespace BraroLio.Portal.Model.Models.ExternalOrgs
{
    public enum MarketTransactionType
    {
        ElectricityProvideMeterRequestData = 0,
        MDMTLevel3SettlementReconciliationReportParameters = 1
    }

    public enum ReportType
    {
        ChangeManagement = 0,
        Level1SettlementReconciliation = 1,
        Level2SettlementReconciliation = 2,
        Level3SettlementReconciliation = 3,
        MissingData = 4,
        NMIDataStreamsHistory = 5,
        PPS = 6,
        StandingDataQualityReport = 7,
        StandingDataQualitySummary = 8,
        UFEFactorValuesByLocalArea = 9,
        UFEValidation = 10,
        NMI_Count = 11,
        /// <summary>
        /// Each value is set explicitly, so adding or reordering members leaves every existing
        /// member's integer unchanged.
        /// </summary>
        ActualvsEstimate =  12
    }
}
