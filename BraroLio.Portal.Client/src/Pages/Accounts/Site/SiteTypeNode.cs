/*
 * Diagram node holding three text values about a site type, each copied from the constructor into
 * a settable string property, with the optional position handed to the NodeModel base.
 */
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;

namespace BraroLio.Portal.Client.Pages.Accounts.Site;

public class SiteTypeNode : NodeModel
{
    public SiteTypeNode(Point? position = null, string houseType = "", string meterType = "", string avgDailyLoad = "") : base(position)
    {
        HouseType = houseType;
        MeterType = meterType;
        AvgDailyLoad = avgDailyLoad;
    }
    public string HouseType { get; set; }
    public string MeterType { get; set; }
    public string AvgDailyLoad { get; set; }
}
