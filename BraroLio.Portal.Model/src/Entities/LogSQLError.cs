/*
 * One recorded SQL error: number, severity, state, procedure, message and line, with a creation
 * time. Every field is nullable.
 */
using System;

namespace BraroLio.Portal.Model.Entities;

public class LogSqlError
{
    public int LogSQlErrorId { get; set; }

    public DateTime? Created { get; set; }

    public int? ErrorNumber { get; set; }

    public int? ErrorSeverity { get; set; }

    public int? ErrorState { get; set; }

    public string? ErrorProcedure { get; set; }

    public string? ErrorMessage { get; set; }

    public int? ErrorLine { get; set; }
}
