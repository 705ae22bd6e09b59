/*
 * Empty option data shape that declares no fields of its own.
 */
namespace BraroLio.Portal.Model.Interface
{
    public class OptionDataDto
    {
    }
}
