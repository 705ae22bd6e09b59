namespace BraroLio.Portal.Service;

/// <summary>
/// Clock of the portal; Now is in site (NEM, Australian Eastern Standard) time.
/// </summary>
public class DateTimeProvider : IDateTimeProvider
{
    private static readonly TimeZoneInfo SiteTimeZone = TimeZoneInfo.FindSystemTimeZoneById("E. Australia Standard Time");

    public DateTime Now => TimeZoneInfo.ConvertTimeFromUtc(UtcNow, SiteTimeZone);

    public DateTime UtcNow => DateTime.UtcNow;
}
