/*
 * Describes one data stream of an Nmi by Suffix, with its profile name, stream type, status and
 * decimal AveragedDailyLoad, from FromDate to ToDate.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs.MsatsModels;

public class StandingDataStream
{
    public string Nmi { get; set; } = string.Empty;
    public string Suffix { get; set; } = string.Empty;
    public string ProfileName { get; set; } = string.Empty;
    public string DataStreamType { get; set; } = string.Empty;
    public decimal AveragedDailyLoad { get; set; }
    public string Status { get; set; } = string.Empty;
    public DateTime FromDate { get; set; }
    public DateTime ToDate { get; set; }


}
