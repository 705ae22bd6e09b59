namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The files of an org; a file is picked by its download token.
/// </summary>
public interface IPortalFile : IEntity<IPortalFileInstance, PortalFileDataDto, PortalFileUpdateDto, PortalFileQueryDto, PortalFileItemDto>
{
}
