/*
 * Integer invoice categories; Unknown is 0, so an unset invoice type reads as Unknown.
 */
namespace BraroLio.Portal.Model.Entities;

public enum InvoiceTypes : int
{
    Unknown = 0,
    Invoice = 1,
    CreditInvoice = 2,
    ExternalSystem = 3,
    Adjustment = 4,
    PreInvoice = 5,
    PostInvoice = 6,
    OneTimeInvoice = 7
}
