/*
 * Carries a change to one settlement case, identified by ParticipantId and SettlementCase. Those
 * are the only non-nullable members; every other member is nullable and can be left unset.
 */
using System;

namespace BraroLio.Settlements.FrontEnd.SharedModel
{
    public class CaseUpdateDto
    {
        public int ParticipantId { get; set; }

        public int SettlementCase { get; set; }

        public int? ContractYear { get; set; }

        public int? WeekNo { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string? SettlementStatus { get; set; }

        /// <summary>
        /// Typed as SettlementRunStatus, whereas CaseDataDto stores an int that it reads as
        /// EnumCaseRunstatusCode.
        /// </summary>
        public SettlementRunStatus? RunStatusCode { get; set; }

        public bool? CheckAuthorised { get; set; }

        public string? SystemComment { get; set; }

        public string? UserComment { get; set; }

        public DateTime? AuthorisedDate { get; set; }

        public string? AuthorisedUserName { get; set; }

        public string? AuthorisedNote { get; set; }
    }
}
