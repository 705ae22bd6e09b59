/*
 * Pairs a note id with a file id; there are no navigation properties.
 */
namespace BraroLio.Portal.Model.Entities;

public class NoteFile
{
    public int Id { get; set; }

    public int NoteId { get; set; }

    public int FileId { get; set; }
}
