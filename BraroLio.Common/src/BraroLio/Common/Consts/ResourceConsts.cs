/*
 * Resource path constants, holding the organisation account path.
 */
namespace BraroLio.Common.Consts;

public static class ResourceConsts
{
    public const string ORG_ACCOUNT = "/org/account";
}
