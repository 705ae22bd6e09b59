/*
 * Holds one settlement case's financial figures: a header summary plus lists of invoice, charge
 * and swap lines, and two further lists with the AemoRounding suffix that reuse the swap and
 * invoice line types. Callers set the stored amounts. Every IncGst, Total and Payable figure is a
 * read-only property recomputed on each read, so changing an ExGst, Gst, Revision or Reallocation
 * value changes those figures at once. The lists start empty and the summary starts as a default
 * instance, so none is null unless a caller assigns null.
 */
namespace BraroLio.Settlements.Model
{
    public class CaseFinancialSummary
    {
        public FinSummary Summary { get; set; } = new();
        public List<FinInvoiceDetail> InvoiceDetails { get; set; } = [];
        public List<FinChargeDetail> ChargeDetails { get; set; } = [];
        public List<FinSwapDetail> SwapDetails { get; set; } = [];

        /// <summary>
        /// Uses the same row type as SwapDetails but is a separate list, and nothing here adds the
        /// two together, so any combined total has to be computed by the caller.
        /// </summary>
        public List<FinSwapDetail> SwapDetailsAemoRounding {  get; set; } = [];
        public List<FinInvoiceDetail> InvoiceDetailsAemoRounding {  get; set; } = [];

        public class FinSummary
        {
            public int CaseId { get; set; }
            public int MainSettlementWeek { get; set; }
            public DateTime DateReceived { get; set; }
            public DateTime DueDate { get; set; }
            public DateTime DateFrom { get; set; }
            public DateTime DateTo { get; set; }
            public int RevisionWeek20 { get; set; }
            public int RevisionWeek30 { get; set; }
            public string InvoiceId { get; set; } = string.Empty;

            public decimal AemoSettlementExGst { get; set; }
            public decimal AemoSettlementGst { get; set; }
            public decimal AemoSettlementIncGst => AemoSettlementExGst + AemoSettlementGst;
            public decimal Reallocation { get; set; }

            public string SettlementType { get; set; } = string.Empty;
            /// <summary>
            /// Example: ExGst 1000 and Gst 100 give AemoSettlementIncGst 1100, and with
            /// Reallocation 200, PayableToAemo is 900 and PayableToOther is -200. A negative
            /// Reallocation makes PayableToAemo larger than the IncGst total.
            /// </summary>
            public decimal PayableToAemo => AemoSettlementIncGst - Reallocation;
            /// <summary>
            /// This is always the exact negation of Reallocation, so the two payable figures sum to
            /// AemoSettlementIncGst minus twice Reallocation, not to the IncGst total.
            /// </summary>
            public decimal PayableToOther => -Reallocation;
        }

        public class FinInvoiceDetail
        {
            public string State { get; set; } = string.Empty;
            public string Network { get; set; } = string.Empty;
            public string MeterType { get; set; } = string.Empty;
            public string ProfileType { get; set; } = string.Empty;
            public string AccountCode { get; set; } = string.Empty;

            public decimal Volume { get; set; }
            public decimal ExGst { get; set; }
            public decimal Gst { get; set; }
            public decimal IncGst => ExGst + Gst;

            public decimal RevisionVolume { get; set; }
            public decimal RevisionExGst { get; set; }
            public decimal RevisionGst { get; set; }
            public decimal RevisionIncGst => RevisionExGst + RevisionGst;

            /// <summary>
            /// Each total adds the original and revision columns; for example, Volume 50 with
            /// RevisionVolume -5 gives TotalVolume 45. A revision left at its default of zero
            /// leaves the total equal to the original figure.
            /// </summary>
            public decimal TotalVolume => Volume + RevisionVolume;
            public decimal TotalExGst => ExGst + RevisionExGst;
            public decimal TotalGst => Gst + RevisionGst;
            /// <summary>
            /// This is built from the two totals rather than from IncGst and RevisionIncGst, but
            /// both routes give the same sum of all four stored amounts.
            /// </summary>
            public decimal TotalIncGst => TotalExGst + TotalGst;
        }

        public class FinChargeDetail
        {
            public string Charge { get; set; } = string.Empty;

            public decimal ExGst { get; set; }
            public decimal Gst { get; set; }
            public decimal IncGst => ExGst + Gst;

            public decimal RevisionExGst { get; set; }
            public decimal RevisionGst { get; set; }
            public decimal RevisionIncGst => RevisionExGst + RevisionGst;

            public decimal TotalExGst => ExGst + RevisionExGst;
            public decimal TotalGst => Gst + RevisionGst;
            public decimal TotalIncGst => TotalExGst + TotalGst;
        }

        public class FinSwapDetail
        {
            public string State { get; set; } = string.Empty;
            public string Network { get; set; } = string.Empty;
            public string MeterType { get; set; } = string.Empty;
            public string ProfileType { get; set; } = string.Empty;
            public string AccountCode { get; set; } = string.Empty;

            /// <summary>
            /// Unlike invoice and charge lines, swap lines have no GST split. Amount is a single
            /// figure, and each of the two volume measures has its own revision and total.
            /// </summary>
            public decimal TniVolume { get; set; }
            public decimal RRNVolume { get; set; }
            public decimal Amount { get; set; }

            public decimal RevisionTniVolume { get; set; }
            public decimal RevisionRRNVolume { get; set; }
            public decimal RevisionAmount { get; set; }

            public decimal TotalTniVolume => TniVolume + RevisionTniVolume;
            public decimal TotalRRNVolume => RRNVolume + RevisionRRNVolume;
            public decimal TotalAmount => Amount + RevisionAmount;
        }
    }
}
