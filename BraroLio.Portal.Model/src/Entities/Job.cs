/*
 * A scheduled job: a cron expression, an event name with an optional payload, last run time and
 * last error, a disabled flag, and the runs recorded as JobInstance rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;


namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// Shows name, cron and last run in the debugger.
/// </summary>
[DebuggerDisplay("Name={Name} Cron={CronExpression} LastExecutionUtc={LastExecutionUtc}")]
public class Job
{
    public int Id { get; set; }

    /// <summary>
    /// Required and MaxLength are data annotations that limit these values to non-empty strings
    /// within the given lengths.
    /// </summary>
    [Required]
    [MaxLength(250)]
    public string Name { get; set; }

    [Required]
    [MaxLength(50)]
    public string CronExpression { get; set; }

    [Required]
    [MaxLength(250)]
    public string Description { get; set; }

    public DateTime? LastExecutionUtc { get; set; }

    public bool Disabled { get; set; }

    [Required]
    [MaxLength(250)]
    public string EventName { get; set; }

    [MaxLength(1000)]
    public string? Payload { get; set; }

    [MaxLength(1000)]
    public string? LastError { get; set; }

    public ICollection<JobInstance> Instances { get; set; } = new List<JobInstance>();
}
