/*
 * Names the hosting environments; their underlying values run from Local = 0 to Prod = 3.
 */
namespace BraroLio.Portal.Client.Enums
{
    public enum HostEnv
    {

        Local,
        Pr,
        Uat,
        Prod
    }
}
