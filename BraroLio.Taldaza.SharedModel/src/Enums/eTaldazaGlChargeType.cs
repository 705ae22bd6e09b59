/*
 * GL charge types numbered 1 to 8, with Unknown at 0 as the default.
 */
namespace BraroLio.Taldaza.SharedModel.Enums;

public enum eTaldazaGlChargeType
{
    Unknown = 0,
    Demand = 1,
    VolumeCharges = 2,
    FixedCharge = 3,
    MeteringCosts = 4,
    SolarCharges = 5,
    ServiceOrderCharge = 6,
    GSLCharge = 7,
    ServiceToProperty = 8,
}
