/*
 * Declares an empty invoice node type with no properties or methods.
 */
namespace BraroLio.Portal.Model.Interface;

public class InvoiceNodeDto
{
}
