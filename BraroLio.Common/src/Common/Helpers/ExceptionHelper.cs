/*
 * Turns the exception captured by ASP.NET Core's exception-handling middleware into an error model
 * with a status, message and title. GetExceptionContext first picks a context, reusing the one
 * carried by a portal exception or creating one, and GetError then overwrites its message, title
 * and status according to the exception type.
 */
using System.Net;
using Common.Exceptions;
using Common.Exceptions.Base;
using Common.Interface;
using Common.Interfaces;
using Common.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Diagnostics;
using BraroLio.Common.Exceptions;

namespace Common.Helpers;

public static class ExceptionHelper
{
    public static IErrorModel GetError(HttpContext httpContext)
    {
        // When a portal exception carries no context, a fresh empty context is used here, without
        // the request details.
        var context = GetExceptionContext(httpContext) ?? new ExceptionContext();

        // Assumes the call runs inside the exception-handler pipeline, where this feature is set.
        var exception = httpContext.Features.Get<IExceptionHandlerFeature>()!.Error;

        switch (exception)
        {
            case AlsalioAccessDeniedException accessDenied:
                context.Set(accessDenied.Message, "Access Denied", HttpStatusCode.Forbidden);
                break;
            case AlsalioInvalidReferenceException invalidReference:
                context.Set(invalidReference.Message, "Invalid Reference", HttpStatusCode.BadRequest);
                break;
            case AlsalioNotFoundException notFound:
                context.Set(notFound.Message, "Not Found", HttpStatusCode.NotFound);
                break;
            // Also catches derived types such as ArgumentNullException; the portal's own
            // AlsalioArgumentException is not one of them.
            case ArgumentException argumentEx:
                context.Set($"Invalid arguments: {argumentEx.Message}", "Invalid Arguments",
                    HttpStatusCode.BadRequest);
                break;
            // The real message is not passed on for unmatched exceptions.
            default:
                context.Set( "Unexpected Error occurred", "Unexpected Error",
                    HttpStatusCode.InternalServerError);
                break;
        }

        return new ErrorModel(context.Status, context.Message, context.Title);
    }

    private static IExceptionContext? GetExceptionContext(HttpContext httpContext)
    {
        var exception = httpContext.Features.Get<IExceptionHandlerFeature>();

        if (exception?.Error is VelraniaPortalException alsalioException)
        {
            alsalioException?._exceptionContext?.Set(httpContext);
            return alsalioException?._exceptionContext;
        }

        var context = new ExceptionContext();
        context.Set(httpContext);
        return context;
    }
}
