/*
 * Diagram node carrying one embedded network identifier as text, which defaults to an empty
 * string, with the optional position handed to the NodeModel base constructor.
 */
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;

namespace BraroLio.Portal.Client.Pages.Accounts.Site;

public class SiteEmbeddedNetworkNode : NodeModel
{
    public SiteEmbeddedNetworkNode(Point? position = null, string embeddedNetworkIdentifier = "") : base(position)
    {
        EmbeddedNetworkIdentifier = embeddedNetworkIdentifier;
    }
    public string EmbeddedNetworkIdentifier { get; set; }

}
