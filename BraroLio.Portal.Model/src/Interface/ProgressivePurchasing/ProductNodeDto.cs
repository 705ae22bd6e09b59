/*
 * Empty class with no members, for progressive purchasing product nodes.
 */
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;
public class ProductNodeDto
{
}
