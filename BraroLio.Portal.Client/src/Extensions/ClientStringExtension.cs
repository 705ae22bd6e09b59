namespace BraroLio.Portal.Client.Extensions;

/// <summary>
/// Provides extension methods for <see cref="string"/> data type,
/// enabling advanced string manipulation operations.
/// Designed for use within the BraroLio.Portal.Client project.
/// </summary>
public static class ClientStringExtension
{
    /// <summary>
    /// Truncates the input string to the specified maximum length while ensuring
    /// no unnecessary cut-off to a word and appends "..." to indicate truncation.
    /// </summary>
    /// <param name="input">The input string to truncate. It can be null or empty.</param>
    /// <param name="maxLength">The maximum length of the truncated string, including the ellipsis.</param>
    /// <returns>A truncated version of the input string if its length exceeds the specified maximum length, 
    /// otherwise the original string.</returns>
    public static string TruncateString(this string input, int maxLength)
    {
        // Return the original input string if null or whitespace, or if the length is within the limit
        if (string.IsNullOrWhiteSpace(input) || input.Length <= maxLength)
        {
            // Null, empty and whitespace-only input is returned unchanged, even when longer than
            // maxLength.
            return input;
        }
    
        // If the character after maxLength is a space, append elipsis and return (cut at the last character)
        if (input[maxLength] == ' ')
        {
            // A space right after the limit means the first maxLength characters end on a word,
            // e.g. "hello world" with 5 gives "hello...".
            return input.Substring(0, maxLength) + "...";
        }
        // Find the last space within the maxLength length to avoid cutting mid-word
        var lastSpaceIndex = input.LastIndexOf(' ', maxLength);

        // If the index is greater than or equal to maxLength, return the truncated string
        // appending "..." to indicate truncation
        if (lastSpaceIndex >= maxLength)
        {
            // LastIndexOf searches backwards from maxLength and never returns more than it, so
            // this branch only runs when the space is at maxLength, which the earlier check
            // already returned for.
            return input.Substring(0, lastSpaceIndex) + "...";
        }

        // If there is no space, just truncate the string to maxLength directly
        // and append "..." to indicate truncation
        if (lastSpaceIndex < 0)
        {
            // With no space to break on the word is cut mid-way, e.g. "abcdefgh" with 4 gives
            // "abcd...".
            return input.Substring(0, maxLength) + "...";
        }

        // If there is a space within the length, return the truncated string up to the last space
        return input.Substring(0, lastSpaceIndex) + "...";
    }
}
