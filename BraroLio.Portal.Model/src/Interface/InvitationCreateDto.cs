/*
 * Request body for creating invitations for a list of email addresses. It carries a role, a
 * read-only flag, an optional default home, and name lists for groups, customers and accounts.
 */
using System.Text.Json.Serialization;
using BraroLio.Common.Enums;

namespace BraroLio.Portal.Model.Interface;

public class InvitationCreateDto
{
    public List<string> EmailAddressList { get; set; } = [];

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public UserRole Role { get; set; }
    public bool ReadOnly { get; set; }
    public string? DefaultHome { get; set; }
    public List<string> Groups { get; set; } = [];
    public List<string> Customers { get; set; } = [];
    public List<string> Accounts { get; set; } = [];
}
