using System;

namespace BraroLio.Settlements.Model;

/// <summary>
/// Marked Flags, so options can be OR'd; None (0) means no option is set.
/// </summary>
[Flags]
public enum RecalculateConfigOption
{
    None = 0,
    UseBillingConfig = 1,
    UseSettlementConfig = 2
}

[Flags]
public enum RecalculateOption
{
    None = 0,
    Missing = 1,
    UseSettlementData = 2,
    UseBillingData = 3,
    Repair = 4
}

/// <summary>
/// Outcome that user has manually decided upon
/// </summary>
public enum ManualCLoseOutCome
{
    /// <summary>
    /// Numbers are given explicitly, so stored outcomes keep their meaning if members move.
    /// </summary>
    UseMarketSettlement = 0,
    UseBilling = 1
}
/// <summary>
/// Zero is NotDetermined, so an unset value means no earlier outcome has been chosen.
/// </summary>
public enum PreviousOutcomes
{
    NotDetermined = 0,
    AlwaysUseSettlement = 1,
    AlwaysUseBilling = 2
}

public enum MostCurrentOutcome
{
    CannotTell = 0,
    SettlementIsMostCurrent = 1,
    BillingIsMostCurrent = 2
}

/// <summary>
/// Zero is None, so an unset comparison reads as no outcome.
/// </summary>
public enum ConfigComparisonOutCome
{
    None = 0,
    MarketCorrect = 1,
    BillingCorrect = 2
}
/// <summary>
/// Values 2 and 3 mean the comparison could not pick between settlement and billing data.
/// </summary>
public enum MeterDataComparison
{
    UseSettlement = 0,
    UseBilling = 1,
    SettlementDetailExistsButCantDetermineBestOption = 2,
    NoSettlementDetailDataFound = 3
}

/// <summary>
/// Reason code for closing exception
/// </summary>
public enum ExceptionCloseReason
{
    // config reasons
    CorrectedByRefreshedConfig = 0, // config exception caused by bad config -  exception closed later by refreshing mp and config in velrania
    AemoSettlementConfigDoesNotMatchCurrent = 1, // aemo config is wrong - expected to exist - which will have NMI config mismatch warnings in report
    UnresolvedConfigError = 2, // config issue has not been fixed and is left running with honouring aemo config setting

    // meter data reasons
    DataArrivedOrUpdated = 3, // migtial data exception caused by missing data - exception closed later when interval data is loaded
    UnresolvedMissingData = 4, // missing data has not been delt with
    AlwaysUseSettlement = 5, // settlement data always used from now on
    AlwaysUseBillingMeterData = 6, // billing meter data always used from now on
    SettlementMostCurrent = 7, // settlement data choosen
    MeterDataMostCurrent = 8, // billing data choosen
    SettlementDataConsideredBest = 9,
    MeterDataConsideredBest = 10,
    MaxTimeExceededUseMeterData = 11,
    UnresolvedMissingDataReplacedZero = 12,
    UnresolvedMissingDataReplacedWithSettlementData = 13,
    ErrorInSettlementCase = 14,
    ErrorUpdatingBillingData = 15,
    Error = 16
}

/// <summary>
/// Gaps between values leave room for new stages; the numbers rise as a case moves forward, and
/// Error is 255.
/// </summary>
public enum CaseProcessingStatus
{
    New = 0, 
    PreProcessed = 5,
    Processing=10,
    Processed=100,
    Exported=150,
    ProcessingNotRequired = 200,
    Error=255,
}

/// <summary>
/// Where a participant's settlement stands against its threshold; the name is also its display colour key.
/// </summary>
public enum ProcessStatus
{
    InProgress,
    NotCompleted,
    ExceedsAuthorised,
    ExceedsNotAuthorised,
    MatchesAuthorised,
    MatchesNoAuthorised,
}
