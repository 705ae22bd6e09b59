/*
 * String constants for account status text, grouped in a nested static class so callers compare
 * against one shared spelling.
 */
namespace BraroLio.Portal.Model.Constants;

public class CisConstants
{
    public static class AccountStatus
    {
        public const string Cancelled = "Cancelled";
        public const string PendingClosure = "Pending Closure";
    }
}
