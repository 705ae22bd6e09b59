/*
 * Holds one case-history entry: an optional settlement case number, its description, run status,
 * due date and the link followed when the case is clicked.
 */
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Models
{
    public class CaseItem 
    {
        public int? SettlementCase { get; set; }
        public string Description { get; set; } = string.Empty;
        public SettlementRunStatus RunStatusCode { get; set; }
        public DateTime DueDate { get; set; }
        public string Href { get; set; } = string.Empty;
    }
}
