namespace Common.Exceptions;

/// <summary>
/// This does not derive from VelraniaPortalException, so GetError maps it to the generic unexpected
/// error.
/// </summary>
public class AlsalioBusinessViolationException:Exception
{
    public AlsalioBusinessViolationException(string message) : base(message)
    {
    }
}
