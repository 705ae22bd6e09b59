/*
 * Declares an attribute with no data that can be applied only to classes.
 */
namespace BraroLio.Portal.Model;

[AttributeUsage(AttributeTargets.Class)]
public class CoreEntity : Attribute
{
}
