/*
 * Carries a distributor id, the chosen remittance detail ids, and a named file stream to save.
 */
namespace BraroLio.Taldaza.SharedModel.Dto;

public class SaveRemittanceFileDto
{
    public int DistributorId { get; set; }

    public List<int> RemittanceDetailIds { get; set; } = [];

    public string FileName { get; set; } = string.Empty;

    public Stream? FileStream { get; set; }
}
