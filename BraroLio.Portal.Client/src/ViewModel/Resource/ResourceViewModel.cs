/*
 * Holds a resource and its optional parent, identified by id and by name.
 */
namespace BraroLio.Portal.Client.ViewModel.Resource;

public class ResourceViewModel
{
    public int ResourceId { get; set; }
    public string ResourceName { get; set; }
    public int? ResourceParentId { get; set; }
    public string ResourceParentName { get; set; }
}
