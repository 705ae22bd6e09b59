/*
 * Holds a site's code, name, labels, account, network, address and life-support flag for display.
 */
using System.Collections.Generic;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.ViewModel.Site;

public class SiteViewModel
{

    public string SiteCode { get; set; } = string.Empty;
    public string SiteName { get; set; }
    /// <summary>
    /// The list starts empty, so code can add labels without a null check.
    /// </summary>
    public List<LabelItemDto> Labels { get; set; } = new();

    public string AccountNumber { get; set; }
    public bool LifeSupport { get; set; }
    public string Network { get; set; }
    public string PhysicalAddress { get; set; }
}
