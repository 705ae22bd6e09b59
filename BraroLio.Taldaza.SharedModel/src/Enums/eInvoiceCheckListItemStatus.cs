/*
 * Checklist results; Outstanding, Done and InProgress reuse the values of Pending, Pass and
 * Warning.
 */
namespace BraroLio.Taldaza.SharedModel.Enums;

public enum eInvoiceCheckListItemStatus
{
    Pending = 0,
    Pass = 1,
    Failed = 2,
    Warning = 3,
    Outstanding = Pending,
    Done = Pass,
    InProgress = Warning,
}
