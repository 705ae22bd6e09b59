/*
 * Line item states; New is 0 and so the default for an unset field.
 */
namespace BraroLio.Taldaza.SharedModel.Enums;

public enum eInvoiceLineItemStatus
{
    New = 0,
    Cancelled = 1,
    Rebilled = 2,
}
