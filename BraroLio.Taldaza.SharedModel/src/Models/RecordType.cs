/*
 * Lookup entity that pairs a record type id with a required description.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class RecordType
{
    public int RecordTypeId { get; set; }

    public string Description { get; set; } = null!;
}
