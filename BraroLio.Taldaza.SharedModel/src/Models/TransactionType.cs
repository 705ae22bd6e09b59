/*
 * Lookup entity that pairs a transaction type id with a required description.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class TransactionType
{
    public int TransactionTypeId { get; set; }

    public string Description { get; set; } = null!;
}
