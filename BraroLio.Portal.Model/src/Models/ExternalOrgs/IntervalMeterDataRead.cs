/*
 * Holds consecutive equal-length interval values from one start time, and can cut out the slots
 * that fall on a single calendar day as a new read.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class IntervalMeterDataRead : MeterDataRead
{
  public decimal[] Values { get; set; } = [];
  public int IntervalMinutes { get; set; }
  public DateTime IntervalStart { get; set; }
  /// <summary>
  /// Ends one second before the last interval closes, so 48 values of 30 minutes from midnight end
  /// at 23:59:59.
  /// </summary>
  public DateTime IntervalEnd => IntervalStart.AddMinutes(IntervalMinutes * Values.Length).AddSeconds(-1);

  public IntervalMeterDataRead GetForSingleDay(DateTime d)
  {
    d = d.Date;
    
    // Given a date return the values for that date
    if (IntervalStart.Date == d && IntervalEnd <= d.AddDays(1))
    {
      // A read already confined to that day is returned as it is, not copied.
      return this;
    }

    if (IntervalStart >= d.AddDays(1))
    {
      return new IntervalMeterDataRead() { IntervalMinutes = this.IntervalMinutes, IntervalStart = d };
    }
    
    if (IntervalEnd < d)
    {
      return new IntervalMeterDataRead() { IntervalMinutes = this.IntervalMinutes, IntervalStart = d };
    }

    if (IntervalMinutes == 0)
    {
      return new IntervalMeterDataRead() { IntervalMinutes = this.IntervalMinutes, IntervalStart = d };
    }

    var read = new decimal[1440 / IntervalMinutes];

    // Offset in intervals from this read's start to midnight of d; when it is negative, the
    // leading slots of the day stay zero.
    var start = (int)d.Subtract(IntervalStart).TotalMinutes / IntervalMinutes;
    for (var i = Math.Max(start, 0); i < start + read.Length && i < Values.Length; i++)
    {
      read[i - start] = Values[i];
    }

    return new IntervalMeterDataRead { IntervalMinutes = IntervalMinutes, IntervalStart = d, Values = read };
  }
}
