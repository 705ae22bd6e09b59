/*
 * Generic form of AlsalioButtonParameter whose click handler receives a T value; it has no colour
 * setting.
 */
namespace BraroLio.Portal.Client.ViewModel.General;

public class AlsalioButtonParameter<T>
{
    public string ButtonText { get; set; } = "Button1";
    public Func<T, Task>? OnClickAsync { get; set; }
    public AlsalioPermissionParameter? Permission { get; set; }
    public bool HasPermission { get; set; } = false;
}
