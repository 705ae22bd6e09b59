/*
 * Stages of a settlement run, each with display text held in a Description attribute.
 */
namespace BraroLio.Settlements.Model.Enums
{
    using System.ComponentModel;
    public enum SettlementRunStatus
    {
        [Description("N/A")]
        Pending = 0,
        [Description("Estimated")]
        Estimate = 1,
        [Description("Preliminary")]
        Prelim = 2,
        [Description("Final")]
        Final = 3,
        [Description("Revision 1")]
        Rev1 = 4,
        [Description("Revision 2")]
        Rev2 = 5,
        /// <summary>
        /// This shares the N/A description with Pending, so the display text alone cannot tell the
        /// two apart.
        /// </summary>
        [Description("N/A")]
        None = 255,
    }
}
