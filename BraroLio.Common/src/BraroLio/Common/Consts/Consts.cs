/*
 * Shared string constants for tenant codes and the invitation cache key.
 */
namespace BraroLio.Common.Consts;

public static class Consts
{
    public const string AlsalioTenantCode = "alsalio";
    public const string LocalTenantCode = "localhost";
    public const string InvitationCacheKey = "Invitation";
}
