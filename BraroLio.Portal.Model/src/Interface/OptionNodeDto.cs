/*
 * Empty option tree node shape that declares no fields yet.
 */
namespace BraroLio.Portal.Model.Interface
{
    public class OptionNodeDto
    {
    }
}
