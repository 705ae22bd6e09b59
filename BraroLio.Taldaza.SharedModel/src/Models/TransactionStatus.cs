/*
 * Lookup entity that pairs a status id with an optional description.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class TransactionStatus
{
    public int StatusId { get; set; }

    public string? Description { get; set; }
}
