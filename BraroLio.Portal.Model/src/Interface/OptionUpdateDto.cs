/*
 * Empty option update request that declares no fields to change.
 */
namespace BraroLio.Portal.Model.Interface
{
    public class OptionUpdateDto
    {
    }
}
