/*
 * Internal exception type with the three usual constructors: no arguments, a message, or a message
 * wrapping an inner exception.
 */
namespace BraroLio.Portal.Service;

[Serializable]
internal class InvalidReferenceException : Exception
{
    public InvalidReferenceException()
    {
    }

    public InvalidReferenceException(string message) : base(message)
    {
    }

    public InvalidReferenceException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
