/*
 * Pairs a remittance payment reference with its UTC creation time.
 */
namespace BraroLio.Taldaza.SharedModel.Dto;

public class RemittanceDetailSummaryDto
{
    public string PaymentReference { get; set; } = string.Empty;

    public DateTime CreatedOnUtc { get; set; }
}
