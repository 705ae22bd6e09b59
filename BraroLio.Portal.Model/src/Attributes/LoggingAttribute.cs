using System;

namespace BraroLio.Portal.Model.Attributes;

/// <summary>
/// Attribute for method-level logging configuration.
/// Use this attribute to specify custom logging behaviors for services or API methods.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class LoggingAttribute : Attribute
{
    /// <summary>
    /// The name is required. Alerting and payload skipping both default to off.
    /// </summary>
    public LoggingAttribute(string name, bool isAlert = false, bool skipPayload = false)
    {
        Name = name;
        IsAlert = isAlert;
        SkipPayload = skipPayload;
    }
    /// <summary>
    /// Name or label for the method.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Flag to alert the method.
    /// </summary>
    public bool IsAlert { get; set; }

    /// <summary>
    /// Flag to skip logging the method's payload.
    /// </summary>
    public bool SkipPayload { get; set; }
}
