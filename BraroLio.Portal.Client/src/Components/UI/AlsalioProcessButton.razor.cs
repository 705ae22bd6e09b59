/*
 * Runs a caller-supplied async action when clicked and tracks its outcome as processing, succeeded
 * or failed with a captured exception. ProcessOnClick drives those states, and ResetButton lets
 * the parent return the button to idle.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Components.UI;

public partial class AlsalioProcessButton : ComponentBase
{
    [Parameter]
    public bool Disabled { get; set; }

    [Parameter, EditorRequired]
    public string Text { get; set; } = string.Empty;

    [Parameter]
    public Color Color { get; set; } = Color.Primary;

    /// <summary>
    /// The result of this function becomes the success flag: true marks the run as done, and false
    /// leaves it unsuccessful without an error.
    /// </summary>
    [Parameter, EditorRequired]
    public Func<Task<bool>> OnClick { get; set; } = () => Task.FromResult(true);

    [Parameter]
    public string Success { get; set; } = "Done";

    [Parameter]
    public bool ExceptionDetail { get; set; } = true;

    [Parameter]
    public RenderFragment SuccessContent { get; set; }

    /// <summary>
    /// True only while OnClick is being awaited.
    /// </summary>
    private bool _processingUpdateRequest;
    private bool _savedOk;

    private AlsalioException _alsalioException;

    private async Task ProcessOnClick()
    {
        // Clears the previous outcome before the action starts, so an old success or error does
        // not show during a new run.
        _savedOk = false;
        _processingUpdateRequest = true;
        _alsalioException.Exception = null;
        try
        {
            _savedOk = await OnClick();
        }
        catch (Exception e)
        {
            _savedOk = false;
            _alsalioException.Exception = e;
        }
        finally
        {
            // Runs whether OnClick returns or throws, so the busy state always ends.
            _processingUpdateRequest = false;
        }
    }

    public void ResetButton()
    {
        _savedOk = false;
        _processingUpdateRequest = false;
        _alsalioException.Exception = null;
    }
}
