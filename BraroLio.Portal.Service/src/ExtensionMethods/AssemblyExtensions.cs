/*
 * Loads an embedded resource as text from the assembly's manifest under the name "<assembly
 * name>.Scripts.<resourceName>", so assembly Foo with "a.sql" reads "Foo.Scripts.a.sql"; an absent
 * resource throws DataServiceExecutionError.
 */
using System.Reflection;
using BraroLio.Common.Exceptions.DataServices;

namespace BraroLio.Portal.Service.ExtensionMethods;

public static class AssemblyExtensions
{
    public static string? ReadResource(this Assembly assembly, string resourceName)
    {
        string resourceFullName = $"{assembly.GetName().Name}.Scripts.{resourceName}";

        using Stream? stream = assembly.GetManifestResourceStream(resourceFullName);
        if (stream == null)
        {
            throw new DataServiceExecutionError($"Resource {resourceName} not found");
        }

        using StreamReader reader = new(stream);
        return reader.ReadToEnd();
    }
}
