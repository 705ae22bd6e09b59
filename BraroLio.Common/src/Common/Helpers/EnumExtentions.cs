using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Common.Helpers;

/// <summary>
///     Provides extension methods for the Enum class to retrieve display messages.
/// </summary>
public static class EnumExtentions
{
    /// <summary>
    ///     Retrieves a display message for an enumeration value.
    /// </summary>
    /// <param name="value">The enum value for which to retrieve the display message.</param>
    /// <param name="enumType">The type of the enum.</param>
    /// <returns>The display message associated with the enum value, or the enum value name if no display attribute is found.</returns>
    public static string Message(this Enum value, Type enumType)
    {
        var name = value.ToString();
        // First() throws if the enum type has no member with this name, for example a combined
        // flags value.
        var memberInfo = enumType.GetMember(value.ToString()).First();
        if (memberInfo != null && memberInfo.CustomAttributes.Any())
        {
            // Only a DisplayAttribute with a Name replaces the member name; other attributes leave
            // the name unchanged.
            var attribute = memberInfo.GetCustomAttribute<DisplayAttribute>();
            name = attribute?.Name ?? value.ToString();
        }

        return name;
    }
}
