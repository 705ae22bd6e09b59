/*
 * Identifies a remittance summary by id, together with an optional payment date.
 */
namespace BraroLio.Taldaza.SharedModel.Dto;

public class RemittanceDetailSummaryUpdateDto
{
    public int RemittanceSummaryId { get; set; }
    public DateOnly? PaymentDate { get; set; }
}
