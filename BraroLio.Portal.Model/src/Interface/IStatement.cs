namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The statements of an org or account.
/// </summary>
public interface IStatement : IEntity<IStatementInstance, StatementDataDto, StatementUpdateDto, StatementQueryDto, StatementItemDto>
{
}
