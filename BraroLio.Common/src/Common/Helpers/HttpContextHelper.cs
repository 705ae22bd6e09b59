/*
 * Stores the user name, organisation and entity in HttpContext.Items for the
 * PortalHttpContextExtensions readers, and does nothing for a null context.
 */
namespace Common.Helpers;

using Microsoft.AspNetCore.Http;

    /// <summary>
    ///     Provides extension methods for working with HttpContext instances.
    /// </summary>
    public static class HttpContextHelper
    {
        public static void UpdateContext(this HttpContext? httpContext, string userName, string org, string entity)
        {
            if (httpContext != null)
            {
                // Items.Add fails when a key already exists, so a second call on the same request
                // throws.
                httpContext?.Items.Add("Entity", entity);
                httpContext?.Items.Add("Org", org);
                httpContext?.Items.Add("UserName", userName);
            }
        }
    }
