using System.Text.Json;
using Common.Helpers;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Service;

namespace BraroLio.Portal.Server;

/// <summary>
/// The org's event log (what Org[org].Event lists): each change asked of an org through the API (a
/// POST, PUT or DELETE; under the portal's own org, what Core.Event lists, when its route names no
/// {org}) is written as an audit event (EventLog's own
/// CreateAuditEventLog): the caller, the area and action, the status code answered (an exception's
/// as BraroLio.Common's ExceptionHelper maps it) and the action's arguments as the payload.
/// </summary>
public class EventLogFilter(CoreRepo repo, ILogger<EventLogFilter> log) : IAsyncActionFilter
{
    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        var http = context.HttpContext;
        if (HttpMethods.IsGet(http.Request.Method))
        {
            await next();
            return;
        }
        var org = context.RouteData.Values["org"] as string ?? Core.CoreOrgCode;
        var payload = JsonSerializer.Serialize(context.ActionArguments);
        var executed = await next();

        var status = (executed.Result as IStatusCodeActionResult)?.StatusCode ?? StatusCodes.Status200OK;
        if (executed.Exception is { } error && !executed.ExceptionHandled)
        {
            http.Features.Set<IExceptionHandlerFeature>(new ExceptionHandlerFeature { Error = error, Path = http.Request.Path });
            status = (int)ExceptionHelper.GetError(http).StatusCode;
            // What the failed action left unsaved is not the event's to save.
            repo.ChangeTracker.Clear();
        }

        var action = (ControllerActionDescriptor)context.ActionDescriptor;
        var user = http.User;
        var entry = new EventLog().CreateAuditEventLog($"{action.ControllerName}.{action.ActionName}", action.ControllerName,
            user.FindFirst("name")?.Value ?? user.FindFirst("email")?.Value ?? string.Empty, 0, payload);
        entry.OrgCode = org;
        entry.UserIdentifier = user.FindFirst("sub")?.Value ?? string.Empty;
        entry.Type = status.ToString();
        entry.Level = status >= 400 ? "Error" : entry.Level;
        entry.Resource = http.Request.Path;
        entry.Description = $"{http.Request.Method} {http.Request.Path} answered {status}";
        entry.Ip = http.Connection.RemoteIpAddress?.ToString() ?? string.Empty;
        entry.HostName = Environment.MachineName;
        try
        {
            repo.Events.Add(entry);
            await repo.SaveChangesAsync();
        }
        catch (Exception e)
        {
            log.LogWarning(e, "The event of {Description} was not written", entry.Description);
        }
    }
}
