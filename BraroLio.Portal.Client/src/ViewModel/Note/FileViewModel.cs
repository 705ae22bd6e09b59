/*
 * Represents one file attached to a note, either already stored or newly picked in the browser,
 * with a display name, icon and colour.
 */
using Microsoft.AspNetCore.Components.Forms;
using BraroLio.Portal.Model.Interface;
using MudBlazor;

namespace BraroLio.Portal.Client.ViewModel.Note;

public class FileViewModel
{
    public int Id { get; set; }
    public PortalFileItemDto? ExistingFileInfo { get; set; }
    public IBrowserFile? NewFileInfo { get; set; }
    public string DisplayName { get; set; } = string.Empty;
    public string ActualFileName { get; set; } = string.Empty;
    public string Icon { get; set; } = string.Empty;
    public Color Color { get; set; } = Color.Success;

    /// <summary>
    /// Fully qualified because the bare name PortalFileItemDto here resolves to the class in this
    /// namespace. Only the id and names are copied, and a null FileName gives empty strings.
    /// </summary>
    public static explicit operator FileViewModel(BraroLio.Portal.Model.Interface.PortalFileItemDto dto)
    {
        return new()
        {
            Id = dto.FileId,
            DisplayName = dto.FileName ?? string.Empty,
            ActualFileName = dto.FileName ?? string.Empty
        };
    }
}
