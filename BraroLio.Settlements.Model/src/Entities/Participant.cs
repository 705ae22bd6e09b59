/*
 * A market participant with its code, org code, file container, three notification email
 * addresses, and demo and export-enabled flags.
 */
namespace BraroLio.Settlements.Model.Entities;

public class Participant
{
    public int ParticipantId { get; set; }

    /// <summary>
    /// ParticipantCode and OrgCode may be null, while the other strings start empty.
    /// </summary>
    public string? ParticipantCode { get; set; }

    public string FileContainer { get; set; } = string.Empty;

    public string ApproverEmailAddress { get; set; } = string.Empty;

    public string NotifiedEmailAddress { get; set; } = string.Empty;

    public string ExportNotifiedEmailAddress { get; set; } = string.Empty;

    public string? OrgCode { get; set; }

    public bool IsDemo { get; set; }

    public bool ExportEnable { get; set; }
}
