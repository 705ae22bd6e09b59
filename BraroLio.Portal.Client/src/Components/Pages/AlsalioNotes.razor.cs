/*
 * Shows the notes attached to one entity, given by EntityType and EntityRef, in a two-column grid.
 * The left column is a searchable, paged card list. The right column is a toolbar plus either a
 * read-only view or an editor. OnInitializedAsync loads the list through PortalService for OrgCode
 * and selects its first entry, and clicking a card fetches that note's details into _selectedNote.
 * The flags _editMode and _newNoteMode decide which toolbar buttons and which body are rendered.
 * Create, update and delete each validate or confirm, call the service, then change NoteList in
 * place at index 0 rather than reloading it, which works because edit and delete are offered only
 * for the first note.
 */
using FluentValidation.Results;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.Note;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Components.Pages
{
    /// <summary>
    /// The Authorize attribute marks the component as needing an authorized user. Finer rights for
    /// add, edit, delete and read come from the AlsalioSecureComponent wrappers in the render
    /// methods.
    /// </summary>
    [Authorize]
    public class AlsalioNotes : ComponentBase
    {
        /// <summary>
        /// CSS emitted after the grid in BuildRenderTree. RenderNoteCard picks either the plain
        /// rule or the --selected rule for each card, and both hover rules enlarge the card by 2
        /// percent.
        /// </summary>
        private const string NoteCardStyle = @"<style>
    .alsalio-note-card{
        cursor: pointer;
        background-color: #eef7f6;
        border: 1px solid #b9dfda;
        transition: 0.2s ease;
    }
    .alsalio-note-card--selected{
        cursor: pointer;
        background-color: #ffebcc;
        border: 1px solid #ffd699;
        transition: 0.2s ease;
     }
    .alsalio-note-card--selected:hover{
         background-color: #ffebcc;
         transform: scale(1.02);
     }
    .alsalio-note-card:hover{
        background-color: #e3f2f0;
        transform: scale(1.02);
    }
</style>";

        /// <summary>
        /// True while the selected note is open in AlsalioNoteEditor. Set by the edit button and
        /// cleared by BackToDisplay or SetCurrentNote.
        /// </summary>
        private bool _editMode = false;
        /// <summary>
        /// True while an editor for a blank note is shown. It takes precedence over _editMode in
        /// RenderNoteBody and hides the edit and delete buttons in the toolbar.
        /// </summary>
        private bool _newNoteMode = false;
        /// <summary>
        /// Bound to the add button's Disabled parameter. OnSwitchNewNoteMode sets it and clears it
        /// again within one synchronous call.
        /// </summary>
        private bool _addnotebutton= false;

        [Inject]
        public ISnackbar SnackBar { get; set; } = null!;
        [Inject]
        public IDialogService DialogService { get; set; } = null!;
        /// <summary>
        /// Organization code used to index PortalService.Org for every service call. Each call site
        /// checks it for null before use.
        /// </summary>
        [Parameter]
        public string OrgCode { get; set; } = string.Empty;
        /// <summary>
        /// Client for the portal API. List, detail, create, update and delete all go through
        /// PortalService.Org[OrgCode].Note.
        /// </summary>
        [Parameter]
        public IService? PortalService { get; set; }
        /// <summary>
        /// Compared case-insensitively with a note's CreatedBy to decide whether edit and delete
        /// are offered.
        /// </summary>
        [Parameter]
        public string LoginUser { get; set; } = string.Empty;

        [Parameter]
        [EditorRequired]
        public string EntityType { get; set; } = string.Empty;

        /// <summary>
        /// Sent as the only entry of EntityRefList in the list query, and copied with EntityType
        /// into every blank note built for the new-note editor.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public string EntityRef { get; set; } = string.Empty;
        /// <summary>
        /// Cards in the left column; null until OnInitializedAsync finishes. Index 0 has a special
        /// role: only that note gets edit and delete buttons, and UpdateNoteList and
        /// NoteDeleteAsync change the list at that position.
        /// </summary>
        public List<NoteViewModel>? NoteList { get; set; }
        private List<NoteViewModel> _notes = new List<NoteViewModel>();
        /// <summary>
        /// Note shown on the right and highlighted in the list. SetCurrentNote replaces it with a
        /// fetched detail copy, and it becomes a fresh empty instance when the last note is
        /// deleted.
        /// </summary>
        private NoteViewModel _selectedNote = new NoteViewModel();
        private List<FileViewModel> _files = new List<FileViewModel>();

        /// <summary>
        /// Lays out a MudGrid with a 4-of-12 column for the list and an 8-of-12 column for the
        /// detail view, then appends the card stylesheet. The integer passed with each frame is the
        /// sequence number the renderer uses to match frames between renders, so each call site
        /// keeps its own fixed value.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(2);
                grid.AddComponentParameter(3, "xs", 4);
                grid.AddAttribute(4, "ChildContent", (RenderFragment)RenderNoteListColumn);
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(58);
                grid.AddComponentParameter(59, "xs", 8);
                grid.AddAttribute(60, "ChildContent", (RenderFragment)RenderNoteDetailColumn);
                grid.CloseComponent();
            }));
            builder.CloseComponent();
            // The markup is added after the grid closes, as a sibling of it, so the style block is
            // part of every render of the component.
            builder.AddMarkupContent(160, NoteCardStyle);
        }

        /// <summary>
        /// Renders the list column as a paper with a fixed minimum height. When NoteList is null or
        /// empty, the paper stays blank.
        /// </summary>
        private void RenderNoteListColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(5);
            builder.AddComponentParameter(6, "Style", "min-height:722px; padding-top:3px");
            builder.AddComponentParameter(7, "Elevation", 1);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(paper =>
            {
                if (NoteList != null && NoteList.Count() > 0)
                {
                    // AlsalioFilterList receives the notes, pages them six at a time and searches
                    // the three listed property names. Its ItemTemplate turns each item into a
                    // card.
                    paper.OpenComponent<AlsalioFilterList<NoteViewModel>>(9);
                    paper.AddComponentParameter(10, "ItemsPerPage", 6);
                    paper.AddComponentParameter(11, "Items", (IEnumerable<NoteViewModel>)NoteList);
                    paper.AddComponentParameter(12, "SearchFields", new List<string> { "Subject", "Text", "CreatedBy" });
                    // The template takes the item and returns a fragment that writes into the
                    // builder it is given, which is the shape RenderFragment<T> expects;
                    // RenderNoteCard does the actual drawing.
                    paper.AddAttribute(13, "ItemTemplate", (RenderFragment<NoteViewModel>)(context => card => RenderNoteCard(card, context)));
                    paper.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one clickable card: author and attachment count on top, then a subject clipped
        /// to 36 pixels, then the creation time.
        /// </summary>
        private void RenderNoteCard(RenderTreeBuilder builder, NoteViewModel context)
        {
            builder.OpenComponent<MudPaper>(14);
            // The suffix is appended directly to the base class. For example, "alsalio-note-card" +
            // "--selected" gives "alsalio-note-card--selected", matching the second rule in
            // NoteCardStyle. Because of this, the selected card carries only the selected class.
            builder.AddComponentParameter(15, "Class", "mx-2 my-3 w-100 alsalio-note-card" + (IsItemSelected(context) ? "--selected" : ""));
            // Clicking the card selects it through SetCurrentNote, which fetches full details and
            // leaves any edit or new-note mode.
            builder.AddComponentParameter(16, "onclick", new Action(() => SetCurrentNote(context)));
            builder.AddComponentParameter(17, "Elevation", 0);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenElement(19, "div");
                card.AddAttribute(20, "class");
                card.AddAttribute(21, "style", "height: 85px; padding: 5px 10px");

                card.OpenElement(22, "div");
                card.AddAttribute(23, "style", "display: flex; justify-content: space-between");
                card.OpenComponent<MudText>(24);
                card.AddComponentParameter(25, "Typo", Typo.subtitle1);
                card.AddComponentParameter(26, "Style", " font-size: 14px; font-weight: 900");
                card.AddComponentParameter(27, "Color", Color.Primary);
                card.AddAttribute(28, "ChildContent", (RenderFragment)(text => text.AddContent(29, context.CreatedBy)));
                card.CloseComponent();
                // File count
                if (context?.Files?.Count > 0)
                {
                    card.OpenElement(30, "div");
                    card.AddAttribute(31, "style", "display: flex");
                    card.OpenComponent<MudIcon>(32);
                    card.AddComponentParameter(33, "Icon", Icons.Material.Filled.AttachFile);
                    card.AddComponentParameter(34, "Size", Size.Small);
                    card.CloseComponent();
                    card.OpenComponent<MudText>(36);
                    card.AddComponentParameter(37, "Typo", Typo.body2);
                    card.AddAttribute(38, "ChildContent", (RenderFragment)(text => text.AddContent(39, context?.Files?.Count)));
                    card.CloseComponent();
                    card.CloseElement();
                }
                card.CloseElement();

                card.OpenElement(41, "div");
                card.AddAttribute(42, "style", "height: 36px; overflow: hidden");
                card.OpenComponent<MudText>(43);
                card.AddComponentParameter(44, "Typo", Typo.body2);
                card.AddComponentParameter(45, "Color", Color.Secondary);
                card.AddComponentParameter(46, "Style", " font-size: 12px; font-weight: 900");
                card.AddAttribute(47, "ChildContent", (RenderFragment)(text => text.AddContent(48, context?.Subject)));
                card.CloseComponent();
                card.CloseElement();

                card.OpenComponent<MudText>(50);
                card.AddComponentParameter(51, "Typo", Typo.body2);
                card.AddComponentParameter(52, "Style", "font-size: 11px");
                card.AddComponentParameter(53, "Color", Color.Secondary);
                card.AddAttribute(54, "ChildContent", (RenderFragment)(text =>
                {
                    // When CreatedDateTimeUtc is null, the current UTC time is shown instead,
                    // converted by ToAlsalioLocalDateAndTime.
                    text.AddContent(55, (context?.CreatedDateTimeUtc ?? DateTime.UtcNow).ToAlsalioLocalDateAndTime());
                }));
                card.CloseComponent();
                card.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Right column: a toolbar whose buttons depend on the current mode and selection, with
        /// RenderNoteBody drawn below it.
        /// </summary>
        private void RenderNoteDetailColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(61);
            builder.AddComponentParameter(62, "Style", "min-height:722px;");
            builder.AddComponentParameter(63, "Elevation", 1);
            builder.AddAttribute(64, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudToolBar>(65);
                paper.AddComponentParameter(66, "Dense", false);
                paper.AddComponentParameter(67, "Style", "");
                paper.AddAttribute(68, "ChildContent", (RenderFragment)RenderToolBarContent);
                paper.CloseComponent();

                RenderNoteBody(paper);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the toolbar in two parts. Left of the spacer is either a Back button, in edit or
        /// new-note mode, or the add button. Right of the spacer, edit and delete appear only for
        /// the first note in NoteList, only when LoginUser created it, and only outside new-note
        /// mode.
        /// </summary>
        private void RenderToolBarContent(RenderTreeBuilder builder)
        {
            if (_newNoteMode | _editMode)
            {
                builder.OpenComponent<MudTooltip>(69);
                builder.AddComponentParameter(70, "Text", "Back");
                builder.AddAttribute(71, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<MudIconButton>(72);
                    tooltip.AddComponentParameter(73, "Icon", Icons.Material.Filled.KeyboardBackspace);
                    tooltip.AddComponentParameter(74, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BackToDisplay));
                    tooltip.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else
            {
                // In display mode, AlsalioSecureComponent checks Create permission on /org/note.
                // Without that permission, a disabled add icon is shown instead of the live
                // button.
                builder.OpenComponent<AlsalioSecureComponent>(75);
                builder.AddComponentParameter(77, "Resource", "/org/note");
                builder.AddComponentParameter(78, "Permission", Permission.Create);
                builder.AddAttribute(79, "NotPermitted", (RenderFragment)(denied =>
                {
                    denied.OpenComponent<MudIconButton>(80);
                    denied.AddComponentParameter(81, "Disabled", true);
                    denied.AddComponentParameter(82, "Icon", Icons.Material.Filled.AddCircleOutline);
                    denied.CloseComponent();
                }));
                builder.AddAttribute(83, "ChildContent", (RenderFragment)(allowed =>
                {
                    allowed.OpenComponent<MudTooltip>(84);
                    allowed.AddComponentParameter(85, "Text", "Add note");
                    allowed.AddAttribute(86, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<MudIconButton>(87);
                        tooltip.AddComponentParameter(88, "Disabled", _addnotebutton);
                        tooltip.AddComponentParameter(89, "Icon", Icons.Material.Filled.AddCircleOutline);
                        tooltip.AddComponentParameter(90, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSwitchNewNoteMode));
                        tooltip.CloseComponent();
                    }));
                    allowed.CloseComponent();
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudSpacer>(91);
            builder.CloseComponent();

            // Id 0 marks no real selection, for example after the last note is deleted, so neither
            // edit nor delete is offered then.
            if (!_newNoteMode && NoteList != null && NoteList.Count > 0 && _selectedNote.InteractionId != 0)
            {
                if (!_editMode)
                {
                    // Only the note at index 0 of NoteList can be edited. This is what lets
                    // UpdateNoteList and NoteDeleteAsync work on index 0.
                    if (_selectedNote?.InteractionId == NoteList?.First()?.InteractionId)
                    {
                        // Case is ignored in the author check, so a CreatedBy of "User1" matches a
                        // LoginUser of "user1". The edit button is wrapped with Create permission
                        // on the same resource.
                        if (_selectedNote?.CreatedBy?.ToLower() == LoginUser?.ToLower())
                        {
                            builder.OpenComponent<AlsalioSecureComponent>(92);
                            builder.AddComponentParameter(94, "Resource", "/org/note");
                            builder.AddComponentParameter(95, "Permission", Permission.Create);
                            builder.AddAttribute(96, "NotPermitted", (RenderFragment)(denied =>
                            {
                                denied.OpenComponent<MudIconButton>(97);
                                denied.AddComponentParameter(98, "Disabled", true);
                                denied.AddComponentParameter(99, "Icon", Icons.Material.Filled.EditNote);
                                denied.AddComponentParameter(100, "Color", Color.Inherit);
                                denied.CloseComponent();
                            }));
                            builder.AddAttribute(101, "ChildContent", (RenderFragment)(allowed =>
                            {
                                allowed.OpenComponent<MudTooltip>(102);
                                allowed.AddComponentParameter(103, "Text", "Edit note");
                                allowed.AddAttribute(104, "ChildContent", (RenderFragment)(tooltip =>
                                {
                                    tooltip.OpenComponent<MudIconButton>(105);
                                    tooltip.AddComponentParameter(106, "Icon", Icons.Material.Filled.EditNote);
                                    tooltip.AddComponentParameter(107, "Color", Color.Inherit);
                                    tooltip.AddComponentParameter(108, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSwitchEditNoteMode));
                                    tooltip.CloseComponent();
                                }));
                                allowed.CloseComponent();
                            }));
                            builder.CloseComponent();
                        }
                    }
                }
                // Delete uses the same first-note and author checks as edit but not the !_editMode
                // check, so it stays visible while the note is being edited.
                if (_selectedNote?.InteractionId == NoteList?.First()?.InteractionId)
                {
                    if (_selectedNote?.CreatedBy?.ToLower() == LoginUser?.ToLower())
                    {
                        builder.OpenComponent<AlsalioSecureComponent>(109);
                        builder.AddComponentParameter(111, "Resource", "/org/note");
                        builder.AddComponentParameter(112, "Permission", Permission.Delete);
                        builder.AddAttribute(113, "NotPermitted", (RenderFragment)(denied =>
                        {
                            denied.OpenComponent<MudIconButton>(114);
                            denied.AddComponentParameter(115, "Disabled", true);
                            denied.AddComponentParameter(116, "Icon", Icons.Material.Filled.DeleteOutline);
                            denied.AddComponentParameter(117, "Color", Color.Inherit);
                            denied.CloseComponent();
                        }));
                        builder.AddAttribute(118, "ChildContent", (RenderFragment)(allowed =>
                        {
                            allowed.OpenComponent<MudTooltip>(119);
                            allowed.AddComponentParameter(120, "Text", "Delete note");
                            allowed.AddAttribute(121, "ChildContent", (RenderFragment)(tooltip =>
                            {
                                tooltip.OpenComponent<MudIconButton>(122);
                                tooltip.AddComponentParameter(123, "Icon", Icons.Material.Filled.DeleteOutline);
                                tooltip.AddComponentParameter(124, "Color", Color.Inherit);
                                // The lambda reads _selectedNote when the button is clicked, so it
                                // deletes whichever note is selected at that moment.
                                tooltip.AddComponentParameter(125, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NoteDeleteAsync(_selectedNote.InteractionId)));
                                tooltip.CloseComponent();
                            }));
                            allowed.CloseComponent();
                        }));
                        builder.CloseComponent();
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the right-hand body from the two flags. With neither flag set it shows
        /// AlsalioNoteDisplay. With _newNoteMode it shows an editor for a blank note, and with
        /// _editMode alone an editor for _selectedNote.
        /// </summary>
        private void RenderNoteBody(RenderTreeBuilder builder)
        {
            // Display mode
            if (!_editMode && !_newNoteMode)
            {
                // Viewing needs Read permission on /org/note. Without it, only a disabled icon
                // button is rendered in place of the note.
                builder.OpenComponent<AlsalioSecureComponent>(126);
                builder.AddComponentParameter(128, "Resource", "/org/note");
                builder.AddComponentParameter(129, "Permission", Permission.Read);
                builder.AddAttribute(130, "NotPermitted", (RenderFragment)(denied =>
                {
                    denied.OpenComponent<MudIconButton>(131);
                    denied.AddComponentParameter(132, "Disabled", true);
                    denied.AddComponentParameter(133, "Icon", Icons.Material.Filled.DeleteOutline);
                    denied.AddComponentParameter(134, "Color", Color.Inherit);
                    denied.CloseComponent();
                }));
                builder.AddAttribute(135, "ChildContent", (RenderFragment)(allowed =>
                {
                    allowed.OpenComponent<MudPaper>(136);
                    allowed.AddComponentParameter(137, "Class", "pa-9");
                    allowed.AddComponentParameter(138, "Elevation", 0);
                    allowed.AddAttribute(139, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.OpenComponent<AlsalioNoteDisplay>(140);
                        paper.AddComponentParameter(141, "CurrentNote", _selectedNote);
                        // AlsalioNoteDisplay gets SetCurrentNote so it can change the selection
                        // and have this component reload the details.
                        paper.AddComponentParameter(142, "SetCurrentNote", new Action<NoteViewModel>(SetCurrentNote));
                        paper.CloseComponent();
                    }));
                    allowed.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else
            {
                // Edit or create new mode
                if (_newNoteMode)
                {
                    builder.OpenComponent<MudPaper>(143);
                    builder.AddComponentParameter(144, "Class", "pa-9");
                    builder.AddComponentParameter(145, "Elevation", 0);
                    builder.AddAttribute(146, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.OpenComponent<AlsalioNoteEditor>(147);
                        // A new instance is built each time this branch renders. It carries this
                        // component's EntityRef and EntityType, so a created note belongs to the
                        // same entity the list was queried for.
                        paper.AddComponentParameter(148, "CurrentNote", new NoteViewModel() { EntityRef = EntityRef, EntityType = EntityType });
                        // Both editor branches pass both callbacks; which one runs is up to
                        // AlsalioNoteEditor.
                        paper.AddComponentParameter(149, "OnNewNoteCreate", new Func<NoteCreateDto, Task<NoteDataDto>>(x => OnNoteCreate(x)));
                        paper.AddComponentParameter(150, "OnNoteUpdate", new Func<int, NoteUpdateDto, Task<NoteDataDto>>((id, dto) => OnNoteUpdate(id, dto)));
                        paper.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                else if (_editMode)
                {
                    builder.OpenComponent<MudPaper>(151);
                    builder.AddComponentParameter(152, "Class", "pa-9");
                    builder.AddComponentParameter(153, "Elevation", 0);
                    builder.AddAttribute(154, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.OpenComponent<AlsalioNoteEditor>(155);
                        paper.AddComponentParameter(156, "CurrentNote", _selectedNote);
                        paper.AddComponentParameter(157, "OnNewNoteCreate", new Func<NoteCreateDto, Task<NoteDataDto>>(x => OnNoteCreate(x)));
                        paper.AddComponentParameter(158, "OnNoteUpdate", new Func<int, NoteUpdateDto, Task<NoteDataDto>>((id, dto) => OnNoteUpdate(id, dto)));
                        paper.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
            }
        }

        /// <summary>
        /// Loads the list once when the component initializes and shows its first entry. That entry
        /// is the list item as mapped by ToNoteViewModel, not the detail copy that SetCurrentNote
        /// would fetch.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var notes = await GetNoteListAsync();
            NoteList = notes.Items.Select(n => n.ToNoteViewModel()).ToList();
            if (NoteList != null && NoteList.Count() > 0)
            {
                _selectedNote = NoteList.First();
            }
        }

        /// <summary>
        /// Fetches the note's details by id, leaves both modes and re-renders. As async void it is
        /// not awaited by its callers, so it calls StateHasChanged itself once the fetch completes.
        /// A failed fetch yields the empty NoteViewModel from GetNoteDetailsAsync.
        /// </summary>
        private async void SetCurrentNote(NoteViewModel item)
        {
            _selectedNote = await GetNoteDetailsAsync(item.InteractionId); 
            _editMode = false;
            _newNoteMode = false;
            StateHasChanged();
        }

        /// <summary>
        /// Highlighting depends on NoteViewModel.Equals between the card's item and _selectedNote,
        /// so it follows however that type defines equality.
        /// </summary>
        private bool IsItemSelected(NoteViewModel item)
        {
            return item.Equals(_selectedNote);
        }

        /// <summary>
        /// Reachable only from the add button, which is rendered only when neither mode is set, so
        /// in practice the toggle turns new-note mode on. Thread.Sleep blocks the calling thread
        /// for 200 ms between setting and clearing _addnotebutton.
        /// </summary>
        private void OnSwitchNewNoteMode()
        {
            _addnotebutton = true;
            _newNoteMode = !_newNoteMode;
            Thread.Sleep(200);
            _addnotebutton = false;
            StateHasChanged();
        }

        /// <summary>
        /// Reachable only from the edit button, which is rendered only while _editMode is false, so
        /// the toggle switches edit mode on.
        /// </summary>
        private void OnSwitchEditNoteMode()
        {
            _editMode = !_editMode;
            StateHasChanged();
        }
        /// <summary>
        /// Returns to display mode from either editor without reloading anything; _selectedNote is
        /// shown as it was.
        /// </summary>
        private void BackToDisplay()
        {
            _editMode = false;
            _newNoteMode = false;
            StateHasChanged();
        }

        /// <summary>
        /// Creates a note from the editor's DTO. The steps run in order: null guards, a
        /// FluentValidation check with its messages shown in a snackbar, a confirmation dialog,
        /// then the service call. Only a successful call returns the server's NoteDataDto and adds
        /// it to the list; every other path returns an empty NoteDataDto. The mode flags are not
        /// changed here.
        /// </summary>
        private async Task<NoteDataDto> OnNoteCreate(NoteCreateDto? crateDto)
        {
            // OrgCode, PortalService and the DTO must all be present; otherwise the method returns
            // an empty result without any message.
            if (OrgCode is null || PortalService is null || crateDto is null) return new NoteDataDto();
            try
            {
                Console.WriteLine("ref:" + crateDto.EntityRef);
                var dtovalid = new NoteCreateDtoValidator();
                ValidationResult validationResult = await dtovalid.ValidateAsync(crateDto);
                if (!validationResult.IsValid)
                {
                    SnackBar.ShowSnackBar("Some validation failed, " + validationResult.GetMessage(false), Severity.Error);
                    return new NoteDataDto();
                }
                bool confirmResult = await DialogService.ConfirmCreate();
                // Declining the dialog ends the method quietly with an empty result.
                if (!confirmResult) return new NoteDataDto();
                var result = await PortalService.Org[OrgCode].Note.CreateAsync(crateDto);
                if (result is not null)
                {
                    // A new note's id is not yet in NoteList, so UpdateNoteList inserts it at
                    // index 0, where it becomes the note that edit and delete act on.
                    UpdateNoteList(result);
                    SnackBar.ShowSnackBar("Note Added Successfully", Severity.Success);
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Any exception from validation, the dialog or the service is written to the
                // console and reported in a snackbar, and the method falls through to the empty
                // result.
                Console.WriteLine(ex);
                SnackBar.ShowSnackBar("Failed to update the note.", Severity.Error);
            }
            return new NoteDataDto();
        }

        /// <summary>
        /// Updates an existing note by id with the same guard, validate, confirm and call sequence
        /// as OnNoteCreate, including the create confirmation dialog. On success the list entry is
        /// replaced through UpdateNoteList. The value returned to the editor is an empty
        /// NoteDataDto on every path.
        /// </summary>
        private async Task<NoteDataDto> OnNoteUpdate(int noteId, NoteUpdateDto updatedto)
        {
            if (OrgCode is null || PortalService is null || updatedto is null) return new NoteDataDto();
            // Ids of zero or below are rejected with an error snackbar before validation runs.
            if (noteId <= 0)
            {
                SnackBar.ShowSnackBar("Note Id can not be emty.Please contact support", Severity.Error);
                return new NoteDataDto();
            }
            try
            {
                var dtovalid = new NoteUpdateDtoValidator();
                ValidationResult validationResult = await dtovalid.ValidateAsync(updatedto);
                if (!validationResult.IsValid)
                {
                    SnackBar.ShowSnackBar("Some validation failed, " + validationResult.GetMessage(false), Severity.Error);
                    return new NoteDataDto();
                }
                bool confirmResult = await DialogService.ConfirmCreate();
                if (!confirmResult) return new NoteDataDto();
                var result = await PortalService.Org[OrgCode].Note[noteId].UpdateAsync(updatedto);
                if (result is not null)
                {
                    // The updated note's id is already in NoteList, so UpdateNoteList replaces the
                    // entry at index 0.
                    UpdateNoteList(result);
                    SnackBar.ShowSnackBar("Note Updated Successfully", Severity.Success);
                }
            }
            catch (Exception)
            {
                SnackBar.ShowSnackBar("Failed to update the note.", Severity.Error);
            }
            return new NoteDataDto();
        }

        /// <summary>
        /// Puts a created or updated note at the top of NoteList, relying on NoteDataDto being
        /// convertible to NoteViewModel. For a new id, a list [7, 5, 3] plus id 9 gives [9, 7, 5,
        /// 3]. For a known id, index 0 is removed and the DTO inserted there, so updating 7 gives
        /// [7', 5, 3]. This matches the edited note only because only the first note can be edited.
        /// </summary>
        private void UpdateNoteList(NoteDataDto dataDto)
        {
            // Creates the list when initialization has not filled it, so a first note can still be
            // added.
            if (NoteList is null)
            {
                NoteList = new List<NoteViewModel>();
            }
            if (NoteList.FirstOrDefault(x => x.InteractionId == dataDto.Id) is null)
            {
                NoteList.Insert(0, dataDto);
            }
            else
            {
                NoteList.RemoveAt(0);
                NoteList.Insert(0, dataDto);
            }
            // Re-renders so the card list and the toolbar reflect the new first entry.
            StateHasChanged();
        }

        /// <summary>
        /// Fetches one note's full data. A missing OrgCode or PortalService, an id of 0, or any
        /// exception all give an empty NoteViewModel, so no error propagates to callers from here.
        /// </summary>
        private async Task<NoteViewModel> GetNoteDetailsAsync(int noteId)
        {
            if (OrgCode is null || PortalService is null || noteId==0) return new NoteViewModel();
            try
            {
                return await PortalService.Org[OrgCode].Note[noteId].DataAsync();
            }
            catch
            {
                return new NoteViewModel();
            }
        }

        /// <summary>
        /// Deletes the selected note after a confirmation dialog, then removes index 0 from
        /// NoteList. That is the deleted note because the delete button is offered only for the
        /// first note. With notes left, the new first one is selected and its details are fetched;
        /// with none left, the selection is reset and the toolbar hides edit and delete.
        /// </summary>
        private async void NoteDeleteAsync(int noteId)
        {
            // A missing service context or an id of 0 reports an error instead of asking for
            // confirmation.
            if (OrgCode is null || PortalService is null || noteId == 0)
            {
                SnackBar.ShowSnackBar("Note Cannot be deleted!", Severity.Error);
                return;
            }
            bool confirmResult = await DialogService.ConfirmDelete();
            if (confirmResult)
            {
                try
                {
                    await PortalService.Org[OrgCode].Note[noteId].DeleteAsync();
                    // RemoveAt(0) runs only after DeleteAsync returns without throwing, so a
                    // failed delete leaves the list untouched.
                    NoteList.RemoveAt(0);
                    SnackBar.ShowSnackBar("Note deleted Successfully", Severity.Success);
                    if (NoteList.Count > 0)
                    {
                        // SetCurrentNote is async void and is not awaited here; it fetches details
                        // and re-renders when done.
                        SetCurrentNote(NoteList.First());
                    }
                    else
                    {
                        _selectedNote = new NoteViewModel();
                        StateHasChanged();
                    }
                }
                catch (Exception)
                {
                    SnackBar.ShowSnackBar("Error occurred while deleting the note", Severity.Error);
                }
            }
        }
        /// <summary>
        /// Builds a query for this component's EntityType and single EntityRef and returns the
        /// service's result of note items. With OrgCode null, it returns an empty QueryResult
        /// without calling the service.
        /// </summary>
        private async Task<QueryResult<NoteItemDto>> GetNoteListAsync()
        {
            if (OrgCode is null) return new QueryResult<NoteItemDto>();
            var queryDto = new NoteQueryDto()
            {
                EntityType = EntityType,
                EntityRefList = new List<string>() { EntityRef }
            };
            return await PortalService?.Org[OrgCode].Note.ListAsync(queryDto);
        }
    }
}
