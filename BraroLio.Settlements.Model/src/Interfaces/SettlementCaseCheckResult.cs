/*
 * Groups the check result items for one settlement case; Status reduces all items that share a
 * check code to a single status.
 */
using System.Collections.Generic;
using System.Linq;

namespace BraroLio.Settlements.Model.Interfaces
{
    public class SettlementCaseCheckResult
    {
        public int CaseId { get; set; }
        public int SettlementCase { get; set; }
        public int ContractYear { get; set; }
        public int Weekno { get; set; }
        public int ParticipantId { get; set; }
        public List<SettlementCaseCheckResultItem> Items { get; set; } = new List<SettlementCaseCheckResultItem>();

        /// <summary>
        /// Returns Unknown when no item matches. Otherwise the highest status by enum value wins,
        /// so with two matching items the one whose status has the greater underlying value
        /// decides.
        /// </summary>
        public SettlementCaseCheckResultStatus Status(CheckCodeName Code)
        {
            if (!Items.Any(x => x.CheckCodeName == Code))
            {
                return SettlementCaseCheckResultStatus.Unknown;
            }
            return Items.Where(x => x.CheckCodeName == Code).Max(x => x.Status);
        }



        public string SettlementStatus { get; set; } = string.Empty;
        public string ParticipantCode { get; set; } = string.Empty;
    }


}
