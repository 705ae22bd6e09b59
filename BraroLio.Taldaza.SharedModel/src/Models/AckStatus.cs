/*
 * Lookup row pairing a numeric acknowledgement status id with its text description.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class AckStatus
{
    public int AckStatusId { get; set; }
    public string? Description { get; set; }
}
