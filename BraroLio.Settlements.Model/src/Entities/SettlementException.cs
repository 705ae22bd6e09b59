/*
 * Represents one settlement exception against an Nmi for a participant and settlement case, with a
 * list of detail records. The constructors set type, Nmi, participant and case and differ only in
 * how Details starts; AddDetails appends to it later. The three flag properties are computed from
 * ExceptionType on every read and group the types into configuration and meter-data kinds.
 */
using System;
using System.Collections.Generic;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Entities
{
    public class SettlementException
    {
        /// <summary>
        /// Leaves Details as an empty list and ExceptionCreatedUtc at the time of creation, for
        /// callers that set properties one by one.
        /// </summary>
        public SettlementException() { }

        public SettlementException(SettlementExceptionType type, string nmi, int participantId, int settlementCase)
        {
            ExceptionType = type;
            Nmi = nmi;
            ParticipantId = participantId;
            SettlementCase = settlementCase;
        }

        public SettlementException(SettlementExceptionType type, 
            string nmi,
            int participantId, int settlementCase, SettlementExceptionDetail detail)
        {
            ExceptionType = type;
            Nmi= nmi;
            ParticipantId = participantId;
            SettlementCase = settlementCase;
            // The collection expression builds a new list holding only this detail.
            Details = [detail];
        }

        public SettlementException(SettlementExceptionType type,
           string nmi,
           int participantId, int settlementCase, List<SettlementExceptionDetail> details)
        {
            ExceptionType = type;
            Nmi = nmi;
            ParticipantId = participantId;
            SettlementCase = settlementCase;
            // Keeps the caller's list itself, so later changes through either reference show in
            // both; a null argument leaves Details null.
            Details = details;
        }

        public int ExceptionId { get; set; }
        public int SettlementCase { get; set; }
        public int ParticipantId { get; set; }
        public string ParticipantCode { get; set; } = string.Empty;
        public string Nmi { get; set; } = string.Empty;
        public string? Note { get; set; }
        public int? LeadExceptionId { get; set; }
        public SettlementExceptionStatus Status { get; set; }
        public string? ProcessReference { get; set; }
        /// <summary>
        /// Taken when the object is built, including through the parameterless constructor; any
        /// later assignment replaces it.
        /// </summary>
        public DateTime ExceptionCreatedUtc { get; set; } = DateTime.UtcNow;
        public SettlementExceptionType ExceptionType { get; set; }
        public List<SettlementExceptionDetail> Details { get; set; } = new List<SettlementExceptionDetail>();
        /// <summary>
        /// Eight exception types give true, and any other value falls to the default false.
        /// </summary>
        public bool RequiredMsatsConfiguration => ExceptionType switch
        {
            SettlementExceptionType.MissingConfiguration => true,
            SettlementExceptionType.BlankOrInvalidConfiguration => true,
            SettlementExceptionType.TniMismatch => true,
            SettlementExceptionType.LrInvalid => true,
            SettlementExceptionType.FrmpInvalid => true,
            SettlementExceptionType.InvalidDlfCode => true,
            SettlementExceptionType.MdpInvalid => true,
            SettlementExceptionType.NotActiveSite => true,
            _ => false
        };

        public bool MissingMeterData => ExceptionType == SettlementExceptionType.MissingMeterData;

        /// <summary>
        /// MissingMeterData is in this group too, so an exception of that type reports true both
        /// here and in MissingMeterData.
        /// </summary>
        public bool MeterDataMissmatch => ExceptionType switch
        {
            SettlementExceptionType.MeterTypeMisMatch => true,
            SettlementExceptionType.MixMeterTypes => true,
            SettlementExceptionType.DailyTotalMisMatch => true,
            SettlementExceptionType.InvalidMeterReads => true,
            SettlementExceptionType.MissingMeterData => true,
            _ => false
        };

        public bool HasRequestedPMD { get; set; }
        public DateTime? PmdIssuedUTC { get; set; }
        public bool SettlementMeterDetailRequested { get; set; }
        public bool SettlementMeterDetailReceived { get; set; }
        public DateTime? SettlementMeterDetailRequestedUTC { get; set; }

        public void AddDetails(SettlementExceptionDetail detail) => Details.Add(detail);

        /// <summary>
        /// AddRange copies the items into Details, so later changes to the argument list do not
        /// show there.
        /// </summary>
        public void AddDetails(List<SettlementExceptionDetail> details) => Details.AddRange(details);
    }
}
