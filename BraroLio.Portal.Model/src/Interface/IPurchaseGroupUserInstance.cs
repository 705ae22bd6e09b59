namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// One user of a purchase group.
/// </summary>
public interface IPurchaseGroupUserInstance
{
}
