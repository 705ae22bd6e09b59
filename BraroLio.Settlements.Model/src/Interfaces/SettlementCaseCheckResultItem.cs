/*
 * Represents one check outcome for a settlement case and maps its raw code and outcome text onto
 * enums through read-only properties that parse again on every read;
 * SettlementCaseCheckResult.Status groups and ranks items through both.
 */
using System;

namespace BraroLio.Settlements.Model.Interfaces
{
    public class SettlementCaseCheckResultItem
    {

        public int CaseCheckId { get; set; }
        public decimal DisplayOrder { get; set; }
        public string GroupName { get; set; } = string.Empty;
        public string CheckCode { get; set; } = string.Empty;
        public string CheckDescription { get; set; } = string.Empty;
        public string CheckType { get; set; } = string.Empty;

        public string Outcome { get; set; } = string.Empty;

        /// <summary>
        /// This Enum.TryParse overload is case-sensitive, so a code that differs from a member name
        /// only in case, or a null or empty code, yields unknown. A numeric string parses to that
        /// value even when no member is defined for it.
        /// </summary>
        public CheckCodeName CheckCodeName
        {
            get
            {
                if (!Enum.TryParse(CheckCode, out CheckCodeName Result))
                {
                    return CheckCodeName.unknown;
                }
                return Result;
            }
        }

        public int? CaseCheckResultId { get; set; }
        public SettlementCaseCheckResultStatus Status
        {
            get
            {// check the Outcome
                // Lower-casing makes the match case-insensitive, so "PASS" gives Pass; the default
                // empty Outcome, or any unlisted text, gives Unknown.
                switch (Outcome.ToLower())
                {
                    case "error":
                        return SettlementCaseCheckResultStatus.Error;
                    case "notaplic":
                        return SettlementCaseCheckResultStatus.NotAplic;
                    case "warning":
                        return SettlementCaseCheckResultStatus.Warning;
                    case "ignore":
                        return SettlementCaseCheckResultStatus.Ignore;
                    case "fail":
                        return SettlementCaseCheckResultStatus.Fail;
                    case "pass":
                        return SettlementCaseCheckResultStatus.Pass;
                    default:
                        return SettlementCaseCheckResultStatus.Unknown;
                }
            }
        }

        public decimal? SourceValue { get; set; }
        public decimal? TargetValue { get; set; }
        public string? Unit { get; set; }
        public decimal? Diff { get; set; }
        public decimal? PercentDiff { get; set; }
        public DateTime? LastCheckUtc { get; set; }
        public string? Notes { get; set; }
    }
}
