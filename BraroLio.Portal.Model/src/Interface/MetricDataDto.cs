/*
 * Declares an empty class in the interface namespace.
 */
namespace BraroLio.Portal.Model.Interface;

public class MetricDataDto
{
}
