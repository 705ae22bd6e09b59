/*
 * Holds one UFE factor for a settlement date, local area and period.
 */
namespace BraroLio.Settlements.Model.ViewModels
{
    public class UfeProfile
    {
        public DateTime SettlementDate { get; set; }
        public string LocalAreaId { get; set; } = string.Empty;        
        public int PeriodId { get; set; }        

        public decimal UfeF { get; set; }
        

        /// <summary>
        /// For example, case 3 and area A give UfeProfile-3-A; the date and period are left out of
        /// the key.
        /// </summary>
        public string KeyValue (int caseId)
        {
            return $"{nameof(UfeProfile)}-{caseId}-{LocalAreaId}";
        }
        
    }
}
