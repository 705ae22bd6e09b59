/*
 * Holds one finance row for a participant's settlement case, keyed by state, network, meter,
 * profile and account. It carries base and revision amounts whose sums are computed on read.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel
{
    public class CaseFinanceDetailItemDto
    {
        public int SettlementCase { get; set; }

        public int ParticipantId { get; set; }

        /// <summary>
        /// These strings have no initialiser, so they are null until set.
        /// </summary>
        public string State { get; set; }

        public string Network { get; set; }

        public string MeterType { get; set; }

        public string ProfileType { get; set; }

        public string AccountCode { get; set; }
        public decimal TniVolumeMwh { get; set; }

        public decimal RrnVolumeMwh { get; set; }

        public decimal SwapAmount { get; set; }

        public decimal ExtGst { get; set; }

        public decimal Gst { get; set; }

        public decimal IncGst { get; set; }

        public decimal RevTniVolumeMwh { get; set; }

        public decimal RevRrnVolumeMwh { get; set; }

        public decimal RevAmountMwh { get; set; }

        public decimal RevExtGst { get; set; }

        public decimal RevGst { get; set; }

        public decimal RevIncGst { get; set; }
        public decimal TotalTniVolumeMwh { get { return TniVolumeMwh + RevTniVolumeMwh; } }

        public decimal TotalRrnVolume { get { return RrnVolumeMwh + RevRrnVolumeMwh; } }

        /// <summary>
        /// Adds the base swap amount to the revision amount; for example, 500 + -20 gives 480.
        /// </summary>
        public decimal Total { get { return SwapAmount + RevAmountMwh; } }

        public decimal TotalExtGst { get { return ExtGst + RevExtGst; } }

        public decimal TotalGst { get { return Gst + RevGst; } }

        /// <summary>
        /// Sums the computed ExtGst and Gst totals rather than IncGst and RevIncGst, so those
        /// stored values never affect it. For example, ExtGst 100, RevExtGst -10, Gst 10 and RevGst
        /// -1 give 99.
        /// </summary>
        public decimal TotalIncGst { get { return TotalExtGst + TotalGst; } }

        public decimal RowIndex { get; set; }

        public bool IsSummary { get; set; }

        public bool ExcludeSum { get; set; }
    }
}
