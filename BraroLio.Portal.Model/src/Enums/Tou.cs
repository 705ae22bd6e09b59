/*
 * Explicit codes 0 to 19. The base periods are 1 to 3 and All is 4, with the Super variants at 5
 * to 7. The numbered Peak, Shoulder and OffPeak variants 2 to 5 occupy 8 to 19.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum Tou
    {
        None = 0,
        Peak = 1,
        Shoulder = 2,
        OffPeak = 3,
        All = 4,
        SuperPeak = 5,
        SuperOffPeak = 6,
        SuperShoulder = 7,
        Peak2 = 8,
        Peak3 = 9,
        Peak4 = 10,
        Peak5 = 11,
        Shoulder2 = 12,
        Shoulder3 = 13,
        Shoulder4 = 14,
        Shoulder5 = 15,
        OffPeak2 = 16,
        OffPeak3 = 17,
        OffPeak4 = 18,
        OffPeak5 = 19
    }
}
