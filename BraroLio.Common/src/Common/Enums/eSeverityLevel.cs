/*
 * Severity levels ordered from Information (0) to Critical (3).
 */
namespace Common.Enums;

public enum eSeverityLevel
{
    Information,
    Warning,
    Error,
    Critical
}
