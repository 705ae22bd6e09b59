/*
 * Menu item list visible only inside this assembly; its values follow declaration order.
 */
namespace BraroLio.Portal.Client.Shared
{
    internal enum PpMenuItems
    {
        Home,
        Agreements,
        Groups,
        Nominations
    }
}
