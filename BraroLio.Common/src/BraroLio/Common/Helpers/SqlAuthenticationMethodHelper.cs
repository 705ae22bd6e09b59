/*
 * Chooses the SQL Server authentication mode from the USE_DEFAULT_AD_ALSALIO environment variable
 * and gives its connection-string keyword text.
 */
using Microsoft.Data.SqlClient;

namespace BraroLio.Common.Helpers;

public static class SqlAuthenticationMethodHelper
{
    public static SqlAuthenticationMethod GetAuthenticationMethod()
    {
        // Only the exact, case-sensitive value "true" selects the default mode; an unset variable
        // or any other value falls back to interactive.
        return Environment.GetEnvironmentVariable("USE_DEFAULT_AD_ALSALIO") == "true"
            ? SqlAuthenticationMethod.ActiveDirectoryDefault
            : SqlAuthenticationMethod.ActiveDirectoryInteractive;
    }

    public static string GetAuthenticationMethodValue()
    {
        return GetAuthenticationMethod() == SqlAuthenticationMethod.ActiveDirectoryDefault
            ? "Active Directory Default"
            : "Active Directory Interactive";
    }
}
