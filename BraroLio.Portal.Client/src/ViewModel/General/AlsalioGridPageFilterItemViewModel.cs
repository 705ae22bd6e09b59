namespace BraroLio.Portal.Client.ViewModel.General;

public class AlsalioGridPageFilterItemViewModel
{
    public List<string> Values { get; set; } = [];
    public string Type { get; set; } = string.Empty;
    public string ToSingleLine()
    {
        // Aggregate without a seed throws on an empty sequence, so an empty Values list returns
        // early.
        if (!Values.Any())
            return string.Empty;

        // Joins with a comma and a space, so ["a","b","c"] gives "a, b, c".
        return Values
            .Aggregate((f, s) => $"{f}, {s}");
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so the result is true when the joined text parses as true
    /// or equals "yes" in any case, and false otherwise, never null. ["Yes"] gives true, while
    /// ["yes","no"] gives "yes, no" and so false.
    /// </summary>
    public bool? ToBoolean()
        => bool.TryParse(ToSingleLine().ToLower(), out var curBool)
           && curBool
           || ToSingleLine().ToLower() == "yes";

    public Func<Task>? ClearFilterItem { get; set; }
}
