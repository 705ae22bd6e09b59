using MudBlazor;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.ViewModels;

/// <summary>
/// One note as the comment list shows it, with its author's picture and sign-in status.
/// </summary>
public class CommentViewModel
{
    public int Id { get; set; }
    public string Text { get; set; } = string.Empty;
    public string CreatedAt { get; set; } = string.Empty;
    public string UpdatedAt { get; set; } = string.Empty;
    public string FirstName { get; set; } = string.Empty;
    public string PictureUrl { get; set; } = string.Empty;
    public LoginStatus Status { get; set; }
    public bool AllowEdit { get; set; }
    public CommentStateType State { get; set; } = CommentStateType.ReadOnly;

    /// <summary>
    /// Badge colour of the author's status.
    /// </summary>
    public Color StatusColor => Status switch
    {
        LoginStatus.Active => Color.Success,
        LoginStatus.Disabled => Color.Error,
        _ => Color.Warning
    };

    /// <summary>
    /// Badge icon of the author's status.
    /// </summary>
    public string Icon => Status switch
    {
        LoginStatus.Active => Icons.Material.Filled.Check,
        LoginStatus.Disabled => Icons.Material.Filled.Block,
        _ => Icons.Material.Filled.Schedule
    };
}
