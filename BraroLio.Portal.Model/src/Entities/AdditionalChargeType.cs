/*
 * Kinds of additional charge; Unknown is 0, the default value.
 */
namespace BraroLio.Portal.Model.Entities;

public enum AdditionalChargeType : int
{
    Unknown,
    AdHoc,
    SystemAdjustment,
    InvoiceAdjustment,
    NetworkCharge,
    ServiceOrder,
}
