/*
 * Record completion states; InComplete is 0, the default, and Other is 999.
 */
namespace BraroLio.Taldaza.SharedModel.Enums
{
    public enum eTaldazaRecordCompletionCode
    {
        InComplete = 0,
        Complete = 1,
        Partial = 2,
        Other = 999,
    }
}
