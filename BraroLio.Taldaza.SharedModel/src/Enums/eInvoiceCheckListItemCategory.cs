/*
 * Checklist item categories; none is 0, so an unset value matches no category.
 */
namespace BraroLio.Taldaza.SharedModel.Enums;

public enum eInvoiceCheckListItemCategory
{
    General = 100,
    TaldazaDispute = 1001,
    TaldazaReconciliation = 2001
}
