/*
 * Entity mapping a transaction type id and jurisdiction id to a required file name, with an
 * optional description.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class TransactionFileName
{
    public int TransactionTypeId { get; set; }

    public string FileName { get; set; } = null!;

    public int JurisdictionId { get; set; }

    public string? Description { get; set; }
}
