/*
 * Declares CsvHelper row types, one class per reconciliation or report file layout, plus CsvResult
 * to carry the parsed rows of one report. Columns bind to properties by name, except where a Name
 * attribute supplies the header text. Strings and arrays default to empty, so an unfilled instance
 * has no null strings or arrays; only the DateTime? properties start as null.
 */
using CsvHelper.Configuration.Attributes;
using System;
using System.Collections.Generic;
using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Settlements.Model
{
    public class CsvActualVEstimated
    {
        public string MDP { get; set; } = string.Empty;
        public DateTime SettlementDate { get; set; }
        /// <summary>
        /// The header contains %, which cannot appear in a C# identifier, so the attribute maps
        /// that column to Pc_Non_Actual. The value stays a string, so any arithmetic on it must
        /// parse it first.
        /// </summary>
        [Name("%_Non_Actual")]
        public string Pc_Non_Actual { get; set; } = string.Empty;

        public int Count_Non_Actual_Reads { get; set; }
        public int Count_Total_Reads { get; set; }
        public int SeqNo { get; set; }

    }

    public class CsvLevel1SettlementReconciliation
    {
        public DateTime CreationDT { get; set; }
        public DateTime SettlementDate { get; set; }
        public int Interval { get; set; }
        public string TNI { get; set; } = string.Empty;
        public string DataType { get; set; } = string.Empty;
        public string FRMP { get; set; } = string.Empty;
        public string LR { get; set; } = string.Empty;
        public string MDP { get; set; } = string.Empty;
        /// <summary>
        /// Period starts as an empty array, so readers see length 0 rather than null when no values
        /// were filled.
        /// </summary>
        public decimal[] Period { get; set; } = [];
        public int SeqNo { get; set; }

    }

    public class CsvLevel2SettlementReconciliation
    {
        public string TNI { get; set; } = string.Empty;
        public string LR { get; set; } = string.Empty;
        public string MDP { get; set; } = string.Empty;
        public string NMI { get; set; } = string.Empty;
        public string DataType { get; set; } = string.Empty;
        public string MSATS_Est { get; set; } = string.Empty;
        public DateTime SettlementDate { get; set; }
        /// <summary>
        /// With [Optional], a file without this column still reads and the value stays null.
        /// Without the attribute, a missing header fails CsvHelper's default header validation.
        /// </summary>
        [Optional]
        public DateTime? MDPVersionDT { get; set; }
        public decimal Total_Energy { get; set; }
        public int SeqNo { get; set; }

    }

    public class CsvLevel3SettlementReconciliation
    {
        public string NMI { get; set; } = string.Empty;
        public string Suffix { get; set; } = string.Empty;
        public DateTime SettlementDate { get; set; }
        public DateTime CreationDT { get; set; }
        public decimal[] Period { get; set; } = [];
        public int Interval { get; set; }
        /// <summary>
        /// Here the same column is neither optional nor nullable, so the file must include it and
        /// every row needs a date that parses.
        /// </summary>
        public DateTime MDPVersionDT { get; set; }
        public string StatusFlags { get; set; } = string.Empty;
        public int SeqNo { get; set; }

    }

    public class CsvNmiCount
    {
        public string RecordType { get; set; } = string.Empty;
        public string RecordTitle { get; set; } = string.Empty;
        public string Level { get; set; } = string.Empty;
        public string PARTICIPANT { get; set; } = string.Empty;
        public string ROLE { get; set; } = string.Empty;
        public string JURISDICTION { get; set; } = string.Empty;
        public string NMI_STATUS { get; set; } = string.Empty;
        public string NMI_CLASS { get; set; } = string.Empty;
        public string LNSP { get; set; } = string.Empty;
        public string LR { get; set; } = string.Empty;
        public string FRMP { get; set; } = string.Empty;
        public string MDP { get; set; } = string.Empty;
        public string MPB { get; set; } = string.Empty;
        public string RP { get; set; } = string.Empty;
        /// <summary>
        /// TOTAL is parsed as an int, so a blank cell or one with a decimal point fails conversion.
        /// </summary>
        public int TOTAL { get; set; }
    }

    public class CsvNMIDataStreamsHistory
    {
        public string NMI { get; set; } = string.Empty;
        public string Suffix { get; set; } = string.Empty;
        public string MDP { get; set; } = string.Empty;
        public DateTime SettlementDate { get; set; }
        public decimal[] Period { get; set; } = [];
        /// <summary>
        /// Both timestamps are nullable, so an empty cell converts to null instead of failing as it
        /// would for the non-nullable SettlementDate.
        /// </summary>
        public DateTime? LoadDT { get; set; }
        public DateTime? MDPVersionDT { get; set; }
        public string A_H { get; set; } = string.Empty;
        public int Interval { get; set; }
        public string StatusFlags { get; set; } = string.Empty;
        public int SeqNo { get; set; }
    }

    public class CsvPPS
    {
        public string ProfileName { get; set; } = string.Empty;
        public string ProfileArea { get; set; } = string.Empty;
        public DateTime SettlementDate { get; set; }
        public DateTime CreationDT { get; set; }
        public decimal[] Period { get; set; } = [];
        public int Interval { get; set; }
        public string Locked { get; set; } = string.Empty;
        public int SeqNo { get; set; }
        public int SettlementCase { get; set; }
    }

    /// <summary>
    /// Records is a List&lt;object&gt;, so it can hold rows of any class above. ReportType is the
    /// only field that tells the consumer which type to cast back to.
    /// </summary>
    public class CsvResult
    {
        public Guid Id { get; set; }
        public ReportType ReportType { get; set; }
        public List<object> Records { get; set; } = new List<object>();
    }
}
