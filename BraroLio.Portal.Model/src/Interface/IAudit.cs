namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The audit trail of an org, account, user or login.
/// </summary>
public interface IAudit : IEntity<IEntityInstance<AuditDataDto, AuditUpdateDto>, AuditDataDto, AuditUpdateDto, AuditQueryDto, AuditItemDto>
{
}
