/*
 * Replication node kinds from Core at 1 to ParentMeterData at 18. Their values differ from
 * ReplicationEntityTypes: Account is 4 here but 1 there.
 */
namespace BraroLio.Portal.Model.Enums;

public enum ReplicationNodeTypes
{
    Core = 1,
    Org,
    Customer,
    Account,
    SubAccount, 
    Invoice,
    Payment,
    Allocation,
    Statement,
    BankTransaction,
    MeterData,
    ConsolidateMeterData,
    OrgAllInvoices,
    OrgAllPayments,
    Financial,
    Contact,
    UpdateChildAccount,
    ParentMeterData,
}
