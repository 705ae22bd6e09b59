/*
 * Dispute states with four-letter names; OPEN is 0, so it is the default.
 */
namespace BraroLio.Taldaza.SharedModel.Enums;

public enum eDisputeStatus
{
    OPEN = 0,
    CLSD = 1,
    CANC = 2,
}
