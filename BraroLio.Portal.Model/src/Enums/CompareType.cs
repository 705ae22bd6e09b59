/*
 * Comparison target: other accounts (0, the default) or other periods (1).
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum CompareType
    {
        OtherAccounts,
        OtherPeriods
    }
}
