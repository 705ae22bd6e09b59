/*
 * Holds a from/to pair of DateTime values, tells whether today falls inside the pair, and can be
 * deconstructed into both values.
 */
namespace BraroLio.Portal.Model;

public record DateRange
{
    public DateRange(DateTime FromDate, DateTime ToDate)
    {
        this.FromDate = FromDate;
        this.ToDate = ToDate;
    }

    public DateTime FromDate { get; init; }
    public DateTime ToDate { get; init; }

    /// <summary>
    /// Only the date parts are compared and both ends are inclusive, so a range whose ToDate is
    /// today at midnight still counts as current all day.
    /// </summary>
    public bool Current()
    {
        if (this.FromDate.Date <= DateTime.Today)
        {
            return this.ToDate.Date >= DateTime.Today;
        }

        return false;
    }

    public void Deconstruct(out DateTime FromDate, out DateTime ToDate)
    {
        FromDate = this.FromDate;
        ToDate = this.ToDate;
    }
}
