using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Common;

/// <summary>
/// Invoice summary states under their summary names; each is the eTaldazaInvoiceStatus it stands for.
/// </summary>
public static class eInvoiceSummaryStatus
{
    public const eTaldazaInvoiceStatus Pending = eTaldazaInvoiceStatus.New;
}
