/*
 * Immutable description of a product scheme, with init-only properties and record value equality;
 * Year may be absent.
 */
namespace BraroLio.Portal.Service;

public record PpSchemeInfo
{
    public string ProductCode { get; init; }
    public string Scheme { get; init; }
    public bool IsCurrentPrice { get; init; }
    public bool IsCalendarYearProduct { get; init; }
    public string PeriodCode { get; init; }
    public int? Year { get; init; }

}
