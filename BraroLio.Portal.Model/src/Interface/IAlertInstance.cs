namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// One alert.
/// </summary>
public interface IAlertInstance : IEntityInstance<AlertDataDto, AlertUpdateDto>
{
}
