/*
 * Diagram node holding seven descriptive text values for a site, each copied unchanged from the
 * constructor into a settable string property, while the optional position goes to the NodeModel
 * base.
 */
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;

namespace BraroLio.Portal.Client.Pages.Accounts.Site;

public class SiteInfoNode : NodeModel
{
    /// <summary>
    /// After position the arguments are all strings, so callers passing several positionally must
    /// keep this order or use named arguments; each omitted one becomes an empty string.
    /// </summary>
    public SiteInfoNode(Point? position = null, string nodeTitle = "",string name="",string imageUrl="",string description="",string faults = "",
        string participantName = "",string website="") : base(position)
    {
        NodeTitle = nodeTitle;
        Name = name;
        ImageUrl = imageUrl;
        Description = description;
        Faults = faults;
        ParticipantName = participantName;
        Website = website;
    }

    public string NodeTitle { get; set; }
    public string Name { get; set; }
    public string ImageUrl { get; set; }
    public string Description { get; set; }
    public string Faults { get; set; }
    public string ParticipantName { get; set; }
    public string Website { get; set; }
}
