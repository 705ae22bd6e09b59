using Common.Enums;
using Microsoft.AspNetCore.Http;
using System;
using System.Net;

namespace Common.Interface;

public interface ICustomException
{
    /// <summary>
    /// Tells whether the message may be shown to the client.
    /// </summary>
    bool IsPublic { get; }
}

public interface IExceptionContext
{
    Guid Id { get; }

    string? Message { get; set; }

    string? Title { get; set; }

    eSeverityLevel SeverityLevel { get; }

    /// <summary>
    /// Status can be changed after the context is built through any of the Set overloads.
    /// </summary>
    HttpStatusCode Status { get; set; }

    public string Entity { get; set; }
    public string UserId { get; set; }
    public string Org { get; set; }
    public Exception? Exception { get; }

    /// <summary>
    /// Sets message, title and statusCode for the current exception
    /// </summary>
    void Set(string message, string title, HttpStatusCode status);

    void Set(HttpStatusCode status);

    /// <summary>
    /// Sets title and statusCode for the current exception
    /// </summary>
    void Set(string title, HttpStatusCode status);

    /// <summary>
    /// Fills in details taken from the current request.
    /// </summary>
    void Set(HttpContext httpContext);
}
