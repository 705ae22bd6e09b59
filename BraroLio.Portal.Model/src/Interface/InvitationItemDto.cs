/*
 * List-row shape of an invitation, built either by projecting an Invitation query or by trimming
 * an InvitationDataDto. Its status is derived from the flags and expiry on each read.
 */
using System.Linq.Expressions;
using System.Text.Json.Serialization;
using BraroLio.Common.Enums;
using BraroLio.Portal.Model.Configurations;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class InvitationItemDto
{
    public int InvitationId { get; set; }
    public int UserId { get; set; }
    public int OrgId { get; set; }
    public string OrgCode { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
    public string DefaultHome { get; set; } = string.Empty;
    public DefaultHomeOption DefaultHomeOptions { get; set; }
    public DateTime ExpiresUtc { get; set; }
    public DateTime CreatedUtc { get; set; }
    public DateTime? AcceptedUtc { get; set; }
    public bool IsAccepted { get; set; }
    public bool IsRejected { get; set; }
    public UserRole Role { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public InvitationStatus Status
    {
        // Uses the same order as the detail model: accepted, then rejected, then expired against
        // the current UTC time, otherwise pending. For example, IsRejected true with a future
        // ExpiresUtc gives Rejected.
        get
        {
            if (IsAccepted) { return InvitationStatus.Accepted; }
            if (IsRejected) { return InvitationStatus.Rejected; }
            if (ExpiresUtc < DateTime.UtcNow) { return InvitationStatus.Expired; }

            return InvitationStatus.Pending;
        }
    }

    /// <summary>
    /// Runs inside the query as a projection, with OrgCode read through Org. Status has no setter,
    /// so it is computed after materialisation, and DefaultHomeOptions keeps its default.
    /// </summary>
    public static IQueryable<InvitationItemDto> Select(IQueryable<Invitation> source) => source.Select(v => new InvitationItemDto
    {
        InvitationId = v.InvitationId,
        UserId = v.UserId,
        OrgId = v.OrgId,
        OrgCode = v.Org.OrgCode,
        Email = v.Email,
        AcceptedUtc = v.AcceptedUtc,
        IsAccepted = v.IsAccepted,
        IsRejected = v.IsRejected,
        ExpiresUtc = v.ExpiresUtc,
        Role = v.Role,
        DefaultHome = v.DefaultHome,
        CreatedUtc = v.CreatedUtc,
        Token = v.Token,
    });

    /// <summary>
    /// Copies the overlapping fields from the detail model, replacing a null OrgCode with an empty
    /// string; DefaultHomeOptions is left at its default.
    /// </summary>
    public static explicit operator InvitationItemDto(InvitationDataDto v) => new()
    {
        InvitationId = v.InvitationId,
        OrgId = v.OrgId,
        OrgCode = v.OrgCode ?? string.Empty,
        AcceptedUtc = v.AcceptedUtc,
        CreatedUtc = v.CreatedUtc,
        Email = v.Email,
        ExpiresUtc = v.ExpiresUtc,
        IsAccepted = v.IsAccepted,
        IsRejected = v.IsRejected,
        Role = v.Role,
        DefaultHome = v.DefaultHome,
        Token = v.Token,
        UserId = v.UserId
    };
}
