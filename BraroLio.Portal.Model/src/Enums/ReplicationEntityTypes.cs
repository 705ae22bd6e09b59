/*
 * Entity kinds for replication: None (0), then Account (1) through Contact (11).
 */
namespace BraroLio.Portal.Model.Enums;
public enum ReplicationEntityTypes
{
    None = default,
    Account,
    Invoice,
    Payment,
    Allocation,
    Statement,
    BankTransaction,
    MeterData,
    Org,
    Customer,
    Financial,
    Contact
}
