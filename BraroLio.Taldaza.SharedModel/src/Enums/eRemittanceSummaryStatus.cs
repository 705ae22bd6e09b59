/*
 * Implicit values: Draft 0, Committed 1, Cancelled 2, Error 3; reordering members renumbers them.
 */
namespace BraroLio.Taldaza.SharedModel.Enums ;

public enum eRemittanceSummaryStatus
{
    Draft = 0,
    Committed,
    Cancelled,
    Error,
}
