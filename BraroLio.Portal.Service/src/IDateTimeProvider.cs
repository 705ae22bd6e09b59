namespace BraroLio.Portal.Service;

public interface IDateTimeProvider
{
    /// <summary>
    /// Uses site timezone
    /// </summary>
    DateTime Now { get; }

    /// <summary>
    /// Unlike Now, this is not in site time; do not mix the two in one comparison.
    /// </summary>
    DateTime UtcNow { get; }
}
