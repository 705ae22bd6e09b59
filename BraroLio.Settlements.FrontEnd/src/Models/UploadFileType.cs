/*
 * Kinds of uploaded file, with Other as the zero default.
 */
namespace BraroLio.Settlements.FrontEnd.Models;

public enum UploadFileType
{
    Other = 0,

    SettlementSummary = 1,

    SettlementReconciliation = 2,

    SettlementFinanceSummary = 3,
}
