namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// One note.
/// </summary>
public interface INoteInstance : IEntityInstance<NoteDataDto, NoteUpdateDto>
{
}
