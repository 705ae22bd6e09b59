/*
 * Lookup row pairing a numeric dispute status id with its text description.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class DisputeStatus
{
    public int DisputeStatusId { get; set; }
    public string? Description { get; set; }
}
