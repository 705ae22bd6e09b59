/*
 * Diagram node holding five text values for a site connection, each copied unchanged from the
 * constructor into a settable string property, while the optional position goes to the NodeModel
 * base.
 */
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;

namespace BraroLio.Portal.Client.Pages.Accounts.Site;
public class SiteConnectionNode : NodeModel
{
    /// <summary>
    /// Every text argument defaults to an empty string, so omitted arguments leave empty strings
    /// rather than null.
    /// </summary>
    public SiteConnectionNode(Point? position = null, string dlf = "", string dlfValue = "", string tni = "", string transmissionValue = "",
        string active = "") : base(position)
    {
        DLF = dlf;
        DLFValue = dlfValue;
        TNI = tni;
        TransmissionValue = transmissionValue;
        Active = active;
    }
    public string DLF { get; set; }
    public string DLFValue { get; set; }
    public string TNI { get; set; }
    public string TransmissionValue { get; set; }
    public string Active { get; set; }
}
