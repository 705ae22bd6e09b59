namespace BraroLio.Exceptions.Models.Dto;

/// <summary>
/// Request to record one exception through ITaldazaExceptions.CreateAsync.
/// </summary>
public class ExceptionCreateDto
{
}

/// <summary>
/// The exception record that ITaldazaExceptions.CreateAsync returns.
/// </summary>
public class ExceptionDataDto
{
}
