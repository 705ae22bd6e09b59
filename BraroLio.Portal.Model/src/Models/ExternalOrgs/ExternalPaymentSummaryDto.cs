/*
 * Carries a summary of one external payment: amount, allocated amount, void and paid flags, and a
 * change time.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class ExternalPaymentSummaryDto
{
  public int Id { get; set; }
  public int AccountId { get; set; }
  public string AccountNumber { get; set; } = string.Empty;
  public bool IsVoided { get; set; }
  public bool IsPaid { get; set; }
  public DateTime EffectiveDate { get; set; }
  public decimal Amount { get; set; }
  public decimal AllocatedAmount { get; set; }
  public DateTime? LastModifiedUtc { get; set; }
  public DateTime CreatedUtc { get; set; }
  /// <summary>
  /// Returns CreatedUtc when LastModifiedUtc is null.
  /// </summary>
  public DateTime LastChangedUtc => LastModifiedUtc.GetValueOrDefault(CreatedUtc);
}
