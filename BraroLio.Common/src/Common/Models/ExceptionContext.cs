/*
 * Carries the details of a failure: entity, user, organization, message, title, HTTP status,
 * severity and the exception, plus an identifier. Id, SeverityLevel and Exception are set only in
 * a constructor; the Set overloads change message, title and status later. The short constructor
 * leaves severity at the enum default and Exception null.
 */
using Common.Enums;
using Common.Extensions;
using Microsoft.AspNetCore.Http;
using System.Net;

namespace Common.Models
{
    public class ExceptionContext : Interface.IExceptionContext
    {
        public ExceptionContext(string entity, string userId, string msg, string org, Exception? exception = null, Guid? id = null, eSeverityLevel? severityLevel = null)
        {
            Id = id ?? Guid.NewGuid();
            // Severity falls back to Information when none is given.
            severityLevel ??= eSeverityLevel.Information;
            SeverityLevel = severityLevel.Value;

            Entity = entity;
            UserId = userId;
            Message = msg;
            Exception = exception;
            Org = org;
        }

        public ExceptionContext(Guid? id = null, string? entity = null)
        {
            Id = id ?? Guid.NewGuid();
            if (entity != null)
                Entity = entity;
        }

        public Guid Id { get; }

        public eSeverityLevel SeverityLevel { get; }

        public HttpStatusCode Status { get; set; }
        public string Entity { get; set; }
        public string UserId { get; set; }
        public string Message { get; set; }
        public string Title { get; set; }
        public string Org { get; set; }

        public Exception Exception { get; }


        public void Set(string message, string title, HttpStatusCode status)
        {
            Message = message;
            Status = status;
            Title = title;
        }
        public void Set(HttpStatusCode status)
        {
            Status = status;
        }
        public void Set(string title, HttpStatusCode status)
        {
            Title = title;
            Status = status;
        }
        /// <summary>
        /// Uses ??= so values already given to the constructor are kept; only null user, org or
        /// entity are filled from the request.
        /// </summary>
        public void Set(HttpContext httpContext)
        {
            UserId ??= httpContext.GetUserId();
            Org ??= httpContext.GetOrg();
            Entity ??= httpContext.GetEntityName();
        }
    }
}
