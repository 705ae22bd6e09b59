/*
 * Fluent setters for both button parameter types. Each method writes one property on the given
 * instance and returns that same instance, so calls chain, as in new
 * AlsalioButtonParameter().WithButtonText("Save").WithColor(Color.Primary). No copy is made, so
 * the caller's object changes.
 */
using MudBlazor;

namespace BraroLio.Portal.Client.ViewModel.General;
public static class AlsalioButtonParameterExtensions
{
    public static AlsalioButtonParameter WithButtonText(this AlsalioButtonParameter buttonParameter, string buttonText)
    {
        buttonParameter.ButtonText = buttonText;
        return buttonParameter;
    }

    /// <summary>
    /// Passing null clears any handler set earlier.
    /// </summary>
    public static AlsalioButtonParameter WithOnClickAsync(this AlsalioButtonParameter buttonParameter, Func<Task>? onClickAsync)
    {
        buttonParameter.OnClickAsync = onClickAsync;
        return buttonParameter;
    }

    /// <summary>
    /// Stores only the requirement; HasPermission is left as it was.
    /// </summary>
    public static AlsalioButtonParameter WithPermission(this AlsalioButtonParameter buttonParameter, AlsalioPermissionParameter permission)
    {
        buttonParameter.Permission = permission;
        return buttonParameter;
    }

    public static AlsalioButtonParameter WithColor(this AlsalioButtonParameter buttonParameter, Color color)
    {
        buttonParameter.Color = color;
        return buttonParameter;
    }


    /// <summary>
    /// The generic set has no WithColor, because AlsalioButtonParameter&lt;T&gt; has no Color
    /// property.
    /// </summary>
    public static AlsalioButtonParameter<T> WithButtonText<T>(this AlsalioButtonParameter<T> buttonParameter, string buttonText)
    {
        buttonParameter.ButtonText = buttonText;
        return buttonParameter;
    }

    public static AlsalioButtonParameter<T> WithOnClickAsync<T>(this AlsalioButtonParameter<T> buttonParameter, Func<T,Task>? onClickAsync)
    {
        buttonParameter.OnClickAsync = onClickAsync;
        return buttonParameter;
    }

    public static AlsalioButtonParameter<T> WithPermission<T>(this AlsalioButtonParameter<T> buttonParameter, AlsalioPermissionParameter permission)
    {
        buttonParameter.Permission = permission;
        return buttonParameter;
    }
}
