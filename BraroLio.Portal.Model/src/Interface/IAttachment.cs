namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The attachments of a statement.
/// </summary>
public interface IAttachment : IEntity<IEntityInstance<AttachmentDataDto, AttachmentUpdateDto>, AttachmentDataDto, AttachmentUpdateDto, AttachmentQueryDto, AttachmentItemDto>
{
}
