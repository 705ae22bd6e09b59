/*
 * One log row: message, template, level, timestamp, exception and properties text, plus user,
 * entity, org, severity and reference strings. Every field is nullable.
 */
using System;

namespace BraroLio.Portal.Model.Entities;

public class Log
{
    public int Id { get; set; }

    public string? Message { get; set; }

    public string? MessageTemplate { get; set; }

    public string? Level { get; set; }

    public DateTime? TimeStamp { get; set; }

    public string? Exception { get; set; }

    public string? Properties { get; set; }

    public string? UserId { get; set; }

    public string? Entity { get; set; }

    public string? Org { get; set; }

    public string? SeverityLevel { get; set; }

    public string? ReferenceId { get; set; }
}
