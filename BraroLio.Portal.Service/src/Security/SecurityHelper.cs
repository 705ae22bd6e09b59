/*
 * Derives display names and a user name from identity claims that may be partial. Each method
 * tries the explicit fields first. It then falls back to parsing a full name or an email-like
 * value: the text before '@' is split at its last '.', and a spaced name is split at its last
 * space. Humanizer applies sentence casing to most results.
 */
using Humanizer;

namespace BraroLio.Portal.Service.Security;

public static class SecurityHelper
{
    public static string GetName(string name, string givenName, string familyName)
    {
        if (!string.IsNullOrEmpty(givenName) && !string.IsNullOrEmpty(familyName))
        {
            // The given name keeps its casing before humanising; the family name is lower-cased
            // first.
            return $"{givenName.Humanize(LetterCasing.Sentence)} {familyName.ToLower().Humanize(LetterCasing.Sentence)}";
        }

        if (!string.IsNullOrEmpty(name))
        {
            var indexOfAt = name.IndexOf('@');
            var retValue = indexOfAt != -1 ? name[..indexOfAt] : name;

            return retValue.ToLower().Humanize(LetterCasing.Sentence);
        }

        if (!string.IsNullOrEmpty(givenName)) return givenName.ToLower().Humanize(LetterCasing.Sentence);
        if (!string.IsNullOrEmpty(familyName)) return familyName.ToLower().Humanize(LetterCasing.Sentence);
        return string.Empty;
    }

    public static string GetFamilyName(string name, string familyName, string? email = null)
    {
        if (!string.IsNullOrEmpty(familyName))
        {
            // A family name that differs from a supplied email is taken as a real name. One equal
            // to the email, or any family name when email is absent, may be an address and is
            // parsed below.
            if (!string.IsNullOrEmpty(email) &&
                !string.Equals(familyName, email, StringComparison.OrdinalIgnoreCase))
            {
                 return familyName.ToLower().Humanize(LetterCasing.Sentence);
            }

            var indexOfAt1 = familyName.IndexOf('@');
            if (indexOfAt1 is -1)
                return familyName.Humanize(LetterCasing.Sentence);

            var anonymousName = familyName[..indexOfAt1];
            var indexOfDot1 = anonymousName.LastIndexOf('.');
            var retValue = indexOfDot1 != -1 && indexOfDot1 < anonymousName.Length - 1
                ? anonymousName[(indexOfDot1 + 1)..]
                : "";
            return retValue.ToLower().Humanize(LetterCasing.Sentence);
        }

        if (!string.IsNullOrEmpty(name))
        {
            var indexOfAt = name.IndexOf('@');
            if (indexOfAt is -1)
            {
                // With no '@', the last space-separated word is returned without casing, e.g.
                // "Jane Mary Doe" gives "Doe"; a single word is returned whole.
                var indexOfDot = name.LastIndexOf(' ');
                if (indexOfDot is -1)
                    return name;
                return name[(indexOfDot + 1)..];
            }

            var anonymousName = name[..indexOfAt];
            var indexOfDot1 = anonymousName.LastIndexOf('.');
            var retValue = indexOfDot1 != -1 && indexOfDot1 < anonymousName.Length - 1
                ? anonymousName[(indexOfDot1 + 1)..]
                : "";
            return retValue.ToLower().Humanize(LetterCasing.Sentence);
        }

        return string.Empty;
    }

    public static string GetGivenName(string name, string givenName)
    {
        if (!string.IsNullOrEmpty(givenName))
        {
            return givenName.ToLower().Humanize(LetterCasing.Sentence);
        }

        if (!string.IsNullOrEmpty(name))
        {

            var indexOfAt = name.LastIndexOf('@');
            if (indexOfAt is -1)
            {
                var indexOfDot = name.LastIndexOf(' ');
                // A single word with no space yields an empty given name, matching GetFamilyName,
                // which returns that word as the family name.
                if (indexOfDot is -1)
                    return "";
                // e.g. "Jane Mary Doe" gives "Jane Mary", returned without casing.
                return name[..indexOfDot];
            }

            var anonymousName = name[..indexOfAt];
            var indexOfDot1 = anonymousName.LastIndexOf('.');
            // e.g. "jane.doe@x" and "jane@x" both give "jane".
            var retValue = indexOfDot1 != -1 && indexOfDot1 < anonymousName.Length - 1
                ? anonymousName[..indexOfDot1]
                : anonymousName;

            return retValue.ToLower().Humanize(LetterCasing.Sentence);
        }

        return string.Empty;

    }
    /// <summary>
    /// Returns the first available source in priority order; only email and uniqueIdentifier keep
    /// their original casing.
    /// </summary>
    public static string GetUserName(
        string userName,
        string name,
        string givenName,
        string familyName,
        string email,
        string uniqueIdentifier)
    {
        if (!string.IsNullOrEmpty(userName))
        {
            return userName.ToLower();
        }

        if (!string.IsNullOrEmpty(givenName) && !string.IsNullOrEmpty(familyName))
        {
            return $"{givenName.ToLower()}.{familyName.ToLower()}";
        }

        if (!string.IsNullOrEmpty(name))
        {
            // Only the first two words are used: "Jane Mary Doe" gives "jane.mary".
            var names = name.Split(" ", StringSplitOptions.RemoveEmptyEntries);
            if (names.Length > 1)
            {
                return $"{names[0].ToLower()}.{names[1].ToLower()}";
            }

            return name.ToLower();
        }

        if (!string.IsNullOrEmpty(givenName))
            return givenName.ToLower();

        if (!string.IsNullOrEmpty(familyName))
            return familyName.ToLower();

        if (!string.IsNullOrEmpty(email))
            return email;

        if (!string.IsNullOrEmpty(uniqueIdentifier))
            return uniqueIdentifier;
        return string.Empty;
    }
}
