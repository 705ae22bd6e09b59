/*
 * Participant types at 100 and 200; no member is 0.
 */
namespace BraroLio.Taldaza.SharedModel.Enums
{
    public enum eTaldazaParticipantType
    {
        Distributor = 100,
        MeterDataProvider = 200,
    }
}
