/*
 * Declares a sealed class with no members, so it holds no state and cannot be subclassed.
 */
namespace BraroLio.Portal.Model;

public sealed class Anchor
{
}
