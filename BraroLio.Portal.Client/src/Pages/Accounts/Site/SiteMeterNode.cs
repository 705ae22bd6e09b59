/*
 * Diagram node holding eleven text values describing a site meter; the constructor copies each
 * argument into a settable string property without parsing, so flags and figures are kept as text.
 */
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;

namespace BraroLio.Portal.Client.Pages.Accounts.Site;
public class SiteMeterNode : NodeModel
{
    /// <summary>
    /// Every argument after position is a string with an empty default, so a wrong positional order
    /// still compiles and puts values into the wrong properties; named arguments avoid this.
    /// </summary>
    public SiteMeterNode(Point? position = null, string networkTariffCode = "", string suffix = "", string active = "", string serialNumber = "",
        string registerId = "", string controlledLoad = "", string installationTypeCode = "", string tou = "",
        string unitsOfMeasure = "",string avgDailyLoad = "",string networkAdditionalInformation = "") : base(position)
    {
        NetworkTariffCode = networkTariffCode;
        Suffix = suffix;
        Active = active;
        SerialNumber = serialNumber;
        RegisterId = registerId;
        ControlledLoad = controlledLoad;
        InstallationTypeCode = installationTypeCode;
        Tou = tou;
        UnitsOfMeasure = unitsOfMeasure;
        AvgDailyLoad = avgDailyLoad;
        NetworkAdditionalInformation = networkAdditionalInformation;
    }
    public string NetworkTariffCode { get; set; }
    public string Suffix { get; set; }
    public string Active { get; set; }
    public string SerialNumber { get; set; }
    public string RegisterId { get; set; }
    public string ControlledLoad { get; set; }
    public string InstallationTypeCode { get; set; }
    public string Tou { get; set; }
    public string UnitsOfMeasure { get; set; }
    /// <summary>
    /// SiteTypeNode has its own AvgDailyLoad, and nothing here keeps the two values in step.
    /// </summary>
    public string AvgDailyLoad { get; set; }
    public string NetworkAdditionalInformation { get; set; }
}
