using System;

namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// One recorded run of a Job: when it ran, whether it succeeded, and any error text.
/// </summary>
public class JobInstance
{
    public int Id { get; set; }

    public DateTime ExecutionUtc { get; set; }

    public bool Success { get; set; }

    public string? Error { get; set; }

    public int JobId { get; set; }

    public virtual Job Job { get; set; } = null!;
}
