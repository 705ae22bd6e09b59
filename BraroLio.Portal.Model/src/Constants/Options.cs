/*
 * Shared constants: format names and their MIME types, a batch tenant code, size and page limits,
 * and regex patterns for resource names, codenames, colours and labels.
 */
namespace BraroLio.Portal.Model.Constants;

public class Options
{
    public const string Core = "core";
    public const string Csv = "csv";
    public const string TextCsv = "text/csv";
    public const string BatchTenant = "BATCH";
    public const int MaxDownloadSize = 1000000;
    /// <summary>
    /// A page size defaults to 100 and is capped at 1000.
    /// </summary>
    public const int MaxPageSize = 1000;
    public const int DefaultPageSize = 100;
    /// <summary>
    /// Matches a path such as "/org/site/{id}": lowercase segments starting with a letter, or
    /// braced lowercase placeholders.
    /// </summary>
    public const string ResourceNameValidation = "^\\/([a-z][a-z0-9]*)(\\/(([a-z][a-z0-9]*)|(\\{[a-z]+\\})))*";
    public const string CodenameValidation = "[a-zA-z_]+[a-zA-z0-9]*";
    /// <summary>
    /// Accepts "#" followed by exactly 3, 6 or 8 hex digits, so "#FFF" and "#FFFFFF" both pass.
    /// </summary>
    public const string ColourCodeValidation = "^#([A-Fa-f0-9]{8}|[A-Fa-f0-9]{6}|[A-Fa-f0-9]{3})$";
    /// <summary>
    /// Allows letters, digits, underscore, dot, hyphen and space; the * also accepts an empty
    /// label.
    /// </summary>
    public const string LabelNameValidation = "^[A-Za-z0-9_.\\- ]*$";

    public static class FormatType
    {
        public const string Json = "json";
        public const string Xml = "xml";
        public const string Csv = "csv";
        public const string Zip = "zip";
    }

    public static class ContentType
    {
        public const string Csv = "text/csv";
        public const string Json = "application/json";
        public const string Xml = "application/xml";
        public const string Zip = "application/zip";
    }

    public static class Entities
    {
        public const string DefaultEntity = "ENTITY";
        public const string EntityNameLogin = "Login";
    }
}
