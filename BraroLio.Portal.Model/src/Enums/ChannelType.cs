/*
 * Meter channel kinds with explicit values in numeric bands, so stored integers stay fixed however
 * the members are reordered.
 */
namespace BraroLio.Portal.Model.Enums;

/// <summary>
/// Values are grouped: 0-4 energy, 10-12 power, 100-112 other, 105-107 measurements, 255 unknown.
/// </summary>
public enum ChannelType : int
{
    Energy = 0,
    ReactiveEnergy = 1,
    ApparentEnergy = 2,
    Power = 10,
    ReactivePower = 11,
    ApparentPower = 12,
    OtherEnergy = 100,
    OtherReactiveEnergy = 101,
    OtherApparentEnergy = 102,
    OtherPower = 110,
    OtherReactivePower = 111,
    OtherApparentPower = 112,
    /// <summary>
    /// At 105 to 107 these lie numerically between OtherApparentEnergy (102) and OtherPower (110).
    /// </summary>
    Voltage = 105,
    Current = 106,
    PowerFactor = 107,
    OtherUnknown = 255,
    ApparentEnergyImport = 3,
    ApparentEnergyExport = 4,
}
