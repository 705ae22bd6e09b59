/*
 * Code-behind for a Blazor page that lists files from a service in a server-paged MudBlazor data
 * grid and lets the user upload a file. OnInitialized builds the service from the OrgCode
 * parameter, so the service field is usable only after initialization. An upload reads the whole
 * browser file into memory, sends it as base64, and stores either the response or an error message
 * in the view model. The grid is reloaded after every upload, whether or not it succeeded. Search
 * text is kept in a field that each grid load sends along with the paging and sort settings.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using BraroLio.Taldaza.FrontEnd.Helpers;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;

namespace BraroLio.Taldaza.FrontEnd.Pages;

public partial class File
{
    private ITaldazaService _taldazaService = default!;
    [Inject]
    ITaldazaServiceFactory serviceFactory { get; set; }
    [Parameter]
    public string? OrgCode { get; set; }
    private readonly FilesViewModel _fileUploaderViewModel = new();
    private MudDataGrid<TaldazaFileItemDto> _dataGrid = new();
    private string _searchString = string.Empty;
    string _pageLoadError = string.Empty;
    private bool _hideUploadWizard = true;

    protected override void OnInitialized()
    {
        // OnInitialized runs once, so a later change to OrgCode does not rebuild the service.
        _taldazaService = serviceFactory.CreateService(OrgCode);
        _fileUploaderViewModel.TaldazaFiles = [];
        _fileUploaderViewModel.IsUploading = false;
        base.OnInitialized();
    }

    private void GridUploadOnClick()
    {
        _hideUploadWizard = !_hideUploadWizard;
    }
    private async Task UploadTaldazaServerFile(IBrowserFile file)
    {
        try
        {
            // The buffer is sized from file.Size. OpenReadStream throws for files over 102800000
            // bytes, and that exception is reported as an upload error.
            byte[] buffer = new byte[file.Size];
            using var stream = file.OpenReadStream(maxAllowedSize: 102800000);
            await stream.ReadExactlyAsync(buffer);

            string? base64 = Convert.ToBase64String(buffer);
            if (base64 == null)
            {
                throw new Exception($"File could not be converted");
            }
            var rsp = await _taldazaService.TaldazaFile.CreateAsync(new TaldazaFileUploadDto()
            {
                FileData = base64,
                FileName = file.Name,
                Source = eTaldazaFileUploadSource.UserUpload
            });
            _fileUploaderViewModel.FileUploadResponse = rsp;
        }
        catch (Exception ex)
        {
            _fileUploaderViewModel.FileUploadError = ExceptionHelpers.GetExceptionMessage(ex);
        }
        finally
        {
            // This runs on both success and failure, so the grid refreshes either way.
            _fileUploaderViewModel.IsUploading = false;
            await FileUploadComplete();
        }
    }

    private async Task FileUploadComplete()
    {
        await _dataGrid.ReloadServerData();
    }

    private void ClearFileUploadError()
    {
        _fileUploaderViewModel.FileUploadError = string.Empty;
    }

    private async Task<GridData<TaldazaFileItemDto>> LoadTaldazaFileData(GridState<TaldazaFileItemDto> state)
    {
        try
        {
            // Sorting by Name descending, then Size ascending, gives "Name DESC, Size ASC". With
            // no sort definitions, the result is an empty string.
            string sortOrder = string.Join(", ", state.SortDefinitions.Select(x => x.SortBy + " " + (x.Descending ? "DESC" : "ASC")));
            // MudBlazor grid pages are zero-based, so the grid's first page is sent as PageNum 1.
            var query = new TaldazaFileQueryDto()
            {
                PageNum = state.Page + 1,
                PageSize = state.PageSize,
                OrderBy = sortOrder,
                Search = _searchString
            };
            var resp = await _taldazaService.TaldazaFile.ListAsync(query);
            return new GridData<TaldazaFileItemDto>
            {
                Items = resp.Items,
                TotalItems = resp.TotalCount
            };
        }
        catch (Exception ex)
        {
            // On failure, the message is stored for display and an empty GridData with no items is
            // returned instead of rethrowing.
            _pageLoadError = ex.Message;
            StateHasChanged();
        }
        return new GridData<TaldazaFileItemDto>();
    }

    private async Task OnSearchStringChanged(string value)
    {
        _searchString = value;
        await _dataGrid.ReloadServerData();
    }
}
public class FilesViewModel
{
    public bool IsUploading { get; set; }
    public string FileUploadError { get; set; } = string.Empty;
    public TaldazaFileDataDto FileUploadResponse { get; set; } = new TaldazaFileDataDto();
    public List<TaldazaFile> TaldazaFiles { get; set; } = new List<TaldazaFile>();
}
