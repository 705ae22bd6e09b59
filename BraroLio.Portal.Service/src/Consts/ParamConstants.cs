/*
 * Three string constants whose values match their own field names.
 */
namespace BraroLio.Portal.Service.Consts;

public static class ParamConstants
{
    public const string Account = "Account";
    public const string ReadDateTime = "ReadDateTime";
    public const string Site = "Site";
}
