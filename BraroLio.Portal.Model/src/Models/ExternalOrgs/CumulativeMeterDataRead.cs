namespace BraroLio.Portal.Model.Models.ExternalOrgs;

///<summary>
/// Control load meters do not have intervals
/// Some type of meters will not record them and will only register their consumption
/// this is the standard register read format which can be used to calculate the consumption from two reads
/// </summary>
public class CumulativeMeterDataRead : MeterDataRead
{
  /// <summary>
  /// Value is presumably the consumption between the previous and current readings, but nothing
  /// here enforces that it equals CurrentValue minus PreviousValue.
  /// </summary>
  public DateTime PreviousReadingDateTime { get; set; }
  public DateTime CurrentReadingDateTime { get; set; }
  public (DateOnly Start, DateOnly End) EffectivePeriod { get; set; }
  public decimal Value { get; set; }

  public decimal PreviousValue { get; set; }
  public decimal CurrentValue { get; set; }
}
