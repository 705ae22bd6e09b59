/*
 * Shows a comment panel for one entity: a text field and Submit button above a list of existing
 * comments. The cascaded OrgService is awaited in both lifecycle methods; OnInitializedAsync then
 * loads comments through GetDataAsync, and OnParametersSetAsync checks Update permission on
 * Resource to decide whether input is allowed. GetDataAsync fetches notes for EntityReference
 * newest first, resolves their authors in one user query and maps both into CommentViewModel
 * items. OnSave creates a note and OnUpdateComment updates one, and both reload the list
 * afterwards. The _loading, _submitLoading and _editLoading flags drive the progress bar, the
 * button text and the list's edit state between those calls.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Common.Extensions;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioUserComments : ComponentBase
{
    /// <summary>
    /// Sent as the note's entity type, and also used as the title of each newly created note.
    /// </summary>
    [Parameter] public string EntityType { get; set; } = string.Empty;

    /// <summary>
    /// Notes are filtered by this reference; when it is empty GetDataAsync loads nothing and only
    /// clears the loading flag.
    /// </summary>
    [Parameter] public string EntityReference { get; set; } = string.Empty;
    
    /// <summary>
    /// When set, Update permission on this resource decides whether comments can be added; when
    /// empty, the text field and button are not limited by permission.
    /// </summary>
    [Parameter] public string Resource { get; set; } = string.Empty;
    
    /// <summary>
    /// When this cascaded task is absent, both lifecycle methods return early, so no data loads and
    /// _loading stays true.
    /// </summary>
    [CascadingParameter] public Task<OrgService>? OrgServiceProvider { get; set; }

    private OrgService? _orgService { get; set; }

    private List<CommentViewModel> CommentData { get; set; } = new();

    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree; OnSave uses it to validate, so it must
    /// be set by a render before a save.
    /// </summary>
    private MudForm _form;

    private string _textValue = string.Empty;

    private bool _submitLoading;
    private bool _editLoading;
    private bool _hasAccessToAddComments;

    /// <summary>
    /// Starts true so the progress bar shows until the first GetDataAsync call finishes.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// Sent as the note query's ordering so the most recently created comments come first.
    /// </summary>
    private readonly string _recentlySort = "CreatedDate desc";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Justify", Justify.FlexStart);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<MudItem>(3);
            gridBuilder.AddComponentParameter(4, "md", 12);
            gridBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudForm>(6);
                itemBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(formBuilder =>
                {
                    formBuilder.OpenComponent<MudTextField<string>>(8);
                    formBuilder.AddComponentParameter(9, "Variant", Variant.Text);
                    formBuilder.AddComponentParameter(10, "Required", true);
                    formBuilder.AddComponentParameter(11, "Class", "mt-1 mb-2");
                    formBuilder.AddComponentParameter(12, "AutoGrow", true);
                    formBuilder.AddComponentParameter(13, "Placeholder", "Add your comment here");
                    // Read-only only when a Resource is given and the permission check denied
                    // Update; with no Resource anyone can type.
                    formBuilder.AddComponentParameter(14, "ReadOnly", !string.IsNullOrEmpty(Resource) && !_hasAccessToAddComments);
                    formBuilder.AddComponentParameter(15, "Value", _textValue);
                    // Writes each edit back to _textValue, which OnSave sends as the note's HTML
                    // content and clears after a successful create.
                    formBuilder.AddComponentParameter(16, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, value => _textValue = value));
                    formBuilder.CloseComponent();

                    formBuilder.OpenComponent<MudButton>(17);
                    formBuilder.AddComponentParameter(18, "Color", Color.Primary);
                    formBuilder.AddComponentParameter(19, "Variant", Variant.Filled);
                    // Since && binds tighter than ||, this is disabled while a submit is in
                    // progress, or on the same permission condition as the text field.
                    formBuilder.AddComponentParameter(20, "Disabled", _submitLoading || !string.IsNullOrEmpty(Resource) && !_hasAccessToAddComments);
                    formBuilder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSave));
                    formBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.OpenComponent<AlsalioText>(23);
                        buttonBuilder.AddAttribute(24, "ChildContent", (RenderFragment)(textBuilder =>
                        {
                            textBuilder.AddContent(25, _submitLoading ? "Submitting" : "Submit");
                        }));
                        buttonBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                }));
                // Captures the MudForm so OnSave can call Validate and read IsValid, which covers
                // the Required text field.
                itemBuilder.AddComponentReferenceCapture(26, component => _form = (MudForm)component);
                itemBuilder.CloseComponent();

                itemBuilder.OpenComponent<MudText>(27);
                itemBuilder.AddComponentParameter(28, "Style", "font-weight:bold;");
                itemBuilder.AddComponentParameter(29, "Class", "mt-4");
                itemBuilder.AddAttribute(30, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(31, "All Comments");
                }));
                itemBuilder.CloseComponent();

                // While loading, a progress bar takes the place of the comment list.
                if (_loading)
                {
                    itemBuilder.OpenComponent<MudProgressLinear>(32);
                    itemBuilder.AddComponentParameter(33, "Color", Color.Primary);
                    itemBuilder.AddComponentParameter(34, "Indeterminate", true);
                    itemBuilder.CloseComponent();
                }
                else
                {
                    itemBuilder.OpenComponent<AlsalioUserActivityList>(35);
                    itemBuilder.AddComponentParameter(36, "ItemList", CommentData);
                    itemBuilder.AddComponentParameter(37, "EditLoading", _editLoading);
                    // The activity list raises this with an edited CommentViewModel, and
                    // OnUpdateComment saves it and reloads.
                    itemBuilder.AddComponentParameter(38, "OnEdit", EventCallback.Factory.Create<CommentViewModel>(this, OnUpdateComment));
                    itemBuilder.CloseComponent();
                }
            }));
            gridBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (OrgServiceProvider == null)
        {
            return;
        }

        // Awaiting the cascaded task yields the service used by every later API call in this
        // component.
        _orgService = await OrgServiceProvider;
        await GetDataAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        if (OrgServiceProvider == null)
        {
            return;
        }

        _orgService = await OrgServiceProvider;

        // Rechecked each time parameters are set, so a new Resource updates access; without a
        // Resource the flag keeps its previous value, false at first.
        if (!string.IsNullOrEmpty(Resource))
        {
            _hasAccessToAddComments =
                await _orgService.AllowedAccess(Resource, Permission.Update, true);

        }
    }

    private async Task GetDataAsync()
    {
        _loading = true;

        if (string.IsNullOrEmpty(EntityReference))
        {
            _loading = false;
            return;
        }

        var query = new NoteQueryDto
        {
            EntityRefList = new List<string> { EntityReference },
            OrderBy = _recentlySort
        };

        // Cleared before the request so the list is rebuilt rather than appended to.
        CommentData = new List<CommentViewModel>();
        var result = await _orgService!.Api.Note.ListAsync(query);

        if (result.Items.Any() == true)
        {
            // All note creators go into a single user query instead of one call per note.
            var userIdentifierList = result.Items.Select(it => it.CreatedByUniqueIdentifier).ToArray();

            var users = await _orgService.Api.User.ListAsync(new UserQueryDto { UserIdentifierList = userIdentifierList });

            foreach (var item in result.Items)
            {
                var user = users.Items.FirstOrDefault(it => it.UserIdentifier == item.CreatedByUniqueIdentifier);
                // Notes whose creator is not in the user result are skipped, so the list can hold
                // fewer items than the notes returned.
                if (user != null)
                {
                    // Dates pass through ToAESTFromUtc with a "dd/MM/yyyy hh:mm tt" pattern;
                    // UpdatedAt stays empty for notes never edited, and AllowEdit is true only for
                    // notes whose creator matches the current user's identifier.
                    CommentData.Add(new CommentViewModel
                    {
                        Id = item.Id,
                        CreatedAt = $"at {item.CreatedDate?.ToAESTFromUtc("dd/MM/yyyy hh:mm tt")}",
                        UpdatedAt = item.UpdatedDate == null ? string.Empty : $"edited at { item.UpdatedDate?.ToAESTFromUtc("dd/MM/yyyy hh:mm tt")}",
                        Text = string.IsNullOrEmpty(item.HtmlContent) ? string.Empty : item.HtmlContent,
                        FirstName = user.UserName,
                        PictureUrl = user.PictureUrl,
                        Status = user.Status,
                        AllowEdit = item.CreatedByUniqueIdentifier == _orgService.UserDataDto.UserIdentifier
                    });
                }
            }
        }

        _loading = false;
    }

    private async Task<bool> OnUpdateComment(object? value)
    {
        _editLoading = true;
        // Any value other than a CommentViewModel is refused and reported as false, with the edit
        // flag reset.
        if (value is not CommentViewModel model)
        {
            _editLoading = false;
            return false;
        }


        // The update carries this component's entity reference and type along with the edited
        // text, marked as HTML content.
        var note = new NoteUpdateDto
        {
            EntityRef = EntityReference,
            EntityType = EntityType,
            HtmlContent = model.Text,
            NoteType = NoteType.Html
        };

        await _orgService!.Api.Note[model.Id].UpdateAsync(note);

        // Reloads the list so the new text and its edited-at time appear; StateHasChanged then
        // renders the cleared edit flag.
        await GetDataAsync();
        _editLoading = false;
        StateHasChanged();
        
        return true;   
    }

    private async Task<bool> OnSave()
    {

        _submitLoading = true;

        // _orgService stays null when no service was cascaded, and saving is refused.
        if (_orgService == null)
        {
            _submitLoading = false;
            return false;
        }

        // Validate runs the form rules, including the required text field, before IsValid is read.
        await _form.Validate();
        if (!_form.IsValid)
        {
            _submitLoading = false;
            return false;
        }

        var note = new NoteCreateDto
        {
            EntityType = this.EntityType,
            EntityRef = this.EntityReference,
            Title = this.EntityType,
            HtmlContent = _textValue
        };

        var createNoteItem = await _orgService.Api.Note.CreateAsync(note);

        // A positive Id is taken as a successful create: the input is cleared and the list
        // reloaded. Otherwise the typed text is kept for another try.
        if (createNoteItem.Id > 0)
        {
            _textValue = string.Empty;
            await GetDataAsync();
            _submitLoading = false;
            StateHasChanged();
            return true;
        }

        _submitLoading = false;
        return false;
    }


}
