/*
 * Declares a query DTO that adds nothing to QueryRequest.
 */
namespace BraroLio.Portal.Model.Interface;

public class MetricQueryDto : QueryRequest
{
}
