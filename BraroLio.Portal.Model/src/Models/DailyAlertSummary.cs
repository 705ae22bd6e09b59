/*
 * Gathers one organisation's alert events for a single date, with a count for each severity level.
 */
using Common.Enums;

using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Models;

public class DailyAlertSummary
{
    public DateTime Date { get; set; }

    public string OrgCode { get; set; } = string.Empty;

    public string OrgName { get; set; } = string.Empty;

    /// <summary>
    /// Information, warning and error start at zero, so their counts can be incremented without
    /// first adding the key.
    /// </summary>
    public Dictionary<eSeverityLevel, int> Summary { get; set; } = new()
    {
        {eSeverityLevel.Information, 0},
        {eSeverityLevel.Warning, 0},
        {eSeverityLevel.Error, 0},
    };

    public string? AlertSections { get; set; } = string.Empty;

    public List<EventLog> Events { get; set; } = new List<EventLog>();
}
