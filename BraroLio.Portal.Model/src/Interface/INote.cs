namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The notes of an org.
/// </summary>
public interface INote : IEntity<INoteInstance, NoteDataDto, NoteCreateDto, NoteQueryDto, NoteItemDto>
{
}
