/*
 * Declares five time-of-use DTO types with no members of their own.
 */
namespace BraroLio.Portal.Model.Interface;

public class TimeOfUseDataDto
{
}

public class TimeOfUseItemDto
{
}

public class TimeOfUseUpdateDto
{
}
public class TimeOfUseQueryDto : QueryRequest
{
}
public class TimeOfUseNodeDto
{
}
