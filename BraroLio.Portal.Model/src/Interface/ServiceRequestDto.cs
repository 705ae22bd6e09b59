/*
 * Declares five service-request DTO types with no members; only the query type gets fields, the
 * ones it inherits from QueryRequest.
 */
namespace BraroLio.Portal.Model.Interface;

public class ServiceRequestDataDto 
{
}

public class ServiceRequestItemDto
{
}

public class ServiceRequestUpdateDto
{
}
public class ServiceRequestQueryDto : QueryRequest
{
}
public class ServiceRequestNodeDto
{
}
