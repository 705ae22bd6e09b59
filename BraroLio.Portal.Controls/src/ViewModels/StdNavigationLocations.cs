/*
 * Names the standard navigation targets, such as settings, login, logout and profile.
 */
namespace BraroLio.Portal.Controls.ViewModels
{
    public enum StdNavigationLocations
    {
        Settings,
        Logout,
        Login,
        Signup,
        Home,
        Profile
    }
}
