/*
 * Group kinds numbered 1 to 5, each with a Description giving its display text; the default value
 * 0 has no member.
 */
using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums
{
    public enum GroupTypeEnum
    {
        [Description("PP Trader")] PpTrader = 1,
        [Description("PP Consultant")] PpConsultant = 2,
        [Description("PP Admin")] PpAdmin = 3,
        [Description("PP Account manager")] PpAccountManager = 4,
        [Description("PP Customer")] PpCustomer = 5
    }
}
