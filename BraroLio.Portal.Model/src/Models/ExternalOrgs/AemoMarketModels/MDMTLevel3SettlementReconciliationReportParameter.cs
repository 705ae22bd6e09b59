/*
 * Carries an Nmi and an integer SettlementCase as report parameters.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs.AemoMarketModels;

public class MDMTLevel3SettlementReconciliationReportParameter
{
    public string Nmi { get; set; }
    public int SettlementCase { get; set; }
}
