/*
 * Groups the standing data for one Nmi over a DateOnly range: master, meter, register, role and
 * data-stream record lists, plus a participant, a source type and a discovery flag. Each list
 * starts empty, so callers can add records without null checks.
 */
using BraroLio.MarketIntegration.Interfaces;

namespace BraroLio.MarketIntegration.Domain;

#nullable disable
public class MarketStandingData
{
    public string Nmi { get; set; } = string.Empty;
    public bool FromDIscovery { get; set; }
    public DateOnly FromDate { get; set; }
    public DateOnly ToDate { get; set; }
    public string Participant { get; set; }
    public SourceType SourceType { get; set; }
    public List<StandingDataMaster> StandingDataMasters { get; set; } = new();
    public List<StandingDataMeters> StandingDataMeters { get; set; } = new();
    public List<StandingDataMeterRegisters> StandingDataMeterRegisters { get; set; } = new();
    public List<StandingDataRoles> StandingDataRoles { get; set; } = new();
    public List<StandingDataDataStreams> StandingDataDataStreams { get; set; } = new();
}
