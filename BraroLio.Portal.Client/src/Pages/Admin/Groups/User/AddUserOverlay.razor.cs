/*
 * Lets an admin add users to one group through a lookup dialog, drawn by a hand-written render
 * tree. On the first data request, GetLookupDataAsync pages through the group's current members
 * into ExistingUserIds. Every user query after that excludes those ids, so the table lists only
 * users who are not yet members. Checkbox clicks set IsSelected on the shared
 * `_lookupParams.Items`. OnLookupSelectionConfirm reads those flags, validates one membership per
 * selected user and sends them all in one bulk call before closing the dialog.
 */
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Severity = MudBlazor.Severity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Client.Components.UI.AlsalioLookup;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.Groups.User
{
    [Authorize]
    public class AddUserOverlay : ComponentBase
    {
        /// <summary>
        /// Set after the first full member load, so paging through the group's members runs once
        /// per overlay instance and not on every table page or search.
        /// </summary>
        private bool _existingUserIdsLoaded = false;
        /// <summary>
        /// Stays null when no OrgServiceProvider cascades in; the data and confirm handlers check
        /// for this and return an empty table or false.
        /// </summary>
        private OrgService _orgService;
        [Inject]
        public ISnackbar SnackBar { get; set; }

        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        [CascadingParameter]
        public Task<OrgService> OrgServiceProvider { get; set; }

        [Parameter]
        public int GroupId { get; set; }

        [Parameter]
        public string GroupName { get; set; }

        /// <summary>
        /// Shared with the lookup as its Parameters; its Items list is both the rows shown and the
        /// selection state that confirm reads.
        /// </summary>
        private AlsalioLookupParams<UserViewModel> _lookupParams { get; set; }

        /// <summary>
        /// Handed to the lookup as QueryParams; OnLookupSearch changes this same object in place.
        /// </summary>
        private UserQueryDto _lookupQueryParams { get; set; }

        /// <summary>
        /// Starts with any ids the caller passes, then gets the group's member ids added to it on
        /// the first data load.
        /// </summary>
        [Parameter]
        public List<int> ExistingUserIds { get; set; } = [];
       

        protected override async Task OnInitializedAsync()
        {
            // Both parameter objects are built before the provider is awaited, so the first render
            // has non-null parameters even if the service never arrives.
            _lookupQueryParams = new UserQueryDto()
            {
                 PageSize = 10
            };

            _lookupParams = new AlsalioLookupParams<UserViewModel>
            {
                AllowBulkSelect = true,
                Buttonlabel = "Add Users",
                Title = "Add Users to " + GroupName,
            };
            
            if (OrgServiceProvider is null)
                return;

            // Awaiting the cascaded task is what gives the handlers a usable service; until it
            // finishes, `_orgService` is null.
            _orgService = await OrgServiceProvider;
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Supplies each table page to the lookup. It loads existing members once, writes the
        /// table's zero-based page into the query as a one-based PageNum, and turns the user list
        /// into lookup items. It also stores those items in `_lookupParams` for the checkboxes and
        /// for confirm.
        /// </summary>
        private async Task<TableData<AlsalioLookupItem<UserViewModel>>> GetLookupDataAsync(TableState state, UserQueryDto queryDto)
        {
            if (_orgService is null)
                return new TableData<AlsalioLookupItem<UserViewModel>>();

            if (!_existingUserIdsLoaded)
            {                
                int userCounter = 0;
                // Fetches member pages until a page comes back short. Example, starting from an
                // empty list with a page size of 50: a first page of 50 ids gives Count 50 and
                // counter 50, and 50 <= 50 keeps looping. The next PageNum is then 50/50+1 = 2. If
                // that page holds 30 ids, Count becomes 80, counter becomes 100, and 100 > 80
                // stops the loop.
                do
                {
                    var result = await _orgService.Api.Group[GroupId].Users.ListAsync(new UserQueryDto()
                    {
                        PageNum = ExistingUserIds.Count / Options.MaxPageSize + 1,
                        PageSize = Options.MaxPageSize
                    });

                    if (result?.Items is not null)
                    {
                        ExistingUserIds?.AddRange(result.Items.Select(x => x.UserId));
                        // Removes duplicates, such as caller-supplied ids that the API also
                        // returns.
                        ExistingUserIds = ExistingUserIds.Distinct().ToList();
                    }
                    
                    userCounter += Options.MaxPageSize;
                }
                while (userCounter <= ExistingUserIds.Count);
                
                _existingUserIdsLoaded = true;
            }

            // Paging and exclusion are applied only with a real table state and a positive page
            // size. Otherwise the query goes out as it came in.
            if (queryDto is not null && state is not null && state.PageSize > 0)
            {
                queryDto.PageNum = state.Page + 1;
                queryDto.PageSize = state.PageSize;    
                // Sends the member ids so the server leaves them out; this is why the list shows
                // only non-members.
                queryDto.ExcludeUserIdList = ExistingUserIds?.ToArray();
            }

            var tableData = new TableData<AlsalioLookupItem<UserViewModel>>();
            try
            {
                var response = await _orgService.Api.User.ListAsync(queryDto);

                // Each row starts unselected and is keyed by UserId. Replacing Items on every page
                // load drops checks made on the previous page.
                _lookupParams.Items = response?.Items?.Select(us => new AlsalioLookupItem<UserViewModel>()
                {
                    Index = us.UserId,
                    IsSelected = false,
                    Item = new UserViewModel()
                    {
                        PictureUrl = us.PictureUrl,
                        Name = us.Name,
                        UserId = us.UserId,
                        Status = us.Status,
                        Email = us.Email
                    }
                }).ToList();

                tableData.Items = _lookupParams.Items;
                tableData.TotalItems = response.TotalCount;
            }
            catch (Exception)
            {
                ShowSnackBar("Something Happened in the system. Please contact system administrator", Severity.Error, "mud-snackbar-location-top-center");
            }
            return tableData;
        }

        /// <summary>
        /// Returns true after creating memberships or when there are no rows, and false when there
        /// is no service or a validation fails. Because the bulk call comes after the loop, one
        /// failed validation means no membership is created.
        /// </summary>
        public async Task<bool> OnLookupSelectionConfirm()
        {
            if (_orgService is null)
                return false;

            if (_lookupParams.Items.Count > 0)
            {
                List<MembershipUpdateDto> memberships = [];
                
                // Also filters against ExistingUserIds, so a user who is already a member is never
                // sent again.
                var listAddedUser = _lookupParams.Items.Where(item => item.IsSelected && !ExistingUserIds.Contains(item.Item.UserId)).Select(item => item.Item).ToList();
                foreach (var user in listAddedUser)
                {
                    var memberToAdd = new MembershipUpdateDto
                    {
                        GroupId = GroupId,
                        UserId = user?.UserId
                    };

                    try
                    {
                        // The true argument, together with the catch below, makes an invalid DTO
                        // abort the whole confirm.
                        await ValidationHelper.ValidateDto(memberToAdd, new MembershipUpdateDtoValidator(), true);

                        memberships.Add(memberToAdd);
                    }
                    catch (Exception ex)
                    {
                        ShowSnackBar("Something Happened in the system. Please contact system administrator", Severity.Error, "mud-snackbar-location-top-center");
                        return false;
                    }
                }

                if (memberships.Any())
                {
                    await _orgService.Api.Membership.CreateBulkAsync(memberships);
                }
                
                // Closes the dialog as cancelled once the rows have been handled, whether or not
                // any membership was sent.
                MudDialog.Cancel();

            }

            return true;
        }

        public void OnLookupClose()
        {
            // Clears the rows so no stale selection stays in the shared parameters after closing.
            _lookupParams.Items = null;
            MudDialog.Cancel();
        }

        /// <summary>
        /// Changes the shared query object in place. Null or empty text becomes an empty Search,
        /// and PageSize goes back to 10.
        /// </summary>
        private void OnLookupSearch(string searchText)
        {
            if (_lookupQueryParams is null)
            {
                _lookupQueryParams = new UserQueryDto();
            }

            if (string.IsNullOrEmpty(searchText))
            {
                _lookupQueryParams.Search = string.Empty;
            }
            else
            {
                _lookupQueryParams.Search = searchText;
            }

            _lookupQueryParams.PageSize = 10;
        }

        /// <summary>
        /// Clears earlier messages so only the newest one shows. The position is set on the global
        /// configuration before Add. StateHasChanged re-renders the component after the update.
        /// </summary>
        private void ShowSnackBar(string message, Severity type, string position = "mud-snackbar-location-top-center")
        {
            if (SnackBar is not null)
            {
                SnackBar.Clear();
                SnackBar.Configuration.PositionClass = position;
                SnackBar.Add(message, type);
            }
            StateHasChanged();
        }

        /// <summary>
        /// Builds the markup by hand: a dialog wrapping the lookup, with a row template of
        /// checkbox, avatar, and name and email. Sequence numbers are fixed per source position so
        /// Blazor's diff can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioOverlayDialog>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<AlsalioLookup<UserViewModel, UserQueryDto>>(2);
                dialogBuilder.AddComponentParameter(3, "Parameters", _lookupParams);
                dialogBuilder.AddComponentParameter(4, "QueryParams", _lookupQueryParams);
                // The method group is wrapped in an explicit Func so the lookup receives a
                // delegate with the signature it calls for each page.
                dialogBuilder.AddComponentParameter(5, "ServerDataApiAsync", new Func<TableState, UserQueryDto, Task<TableData<AlsalioLookupItem<UserViewModel>>>>(GetLookupDataAsync));
                dialogBuilder.AddComponentParameter(6, "OnSelectionConfirm", new Func<Task<bool>>(OnLookupSelectionConfirm));
                dialogBuilder.AddComponentParameter(7, "OnLookupClose", EventCallback.Factory.Create(this, OnLookupClose));
                dialogBuilder.AddComponentParameter(8, "OnLookupSearch", EventCallback.Factory.Create<string>(this, OnLookupSearch));
                dialogBuilder.AddAttribute(9, "LookupItemTemplate", (RenderFragment<AlsalioLookupItem<UserViewModel>>)(lookupItem => cellBuilder =>
                {
                    cellBuilder.OpenComponent<MudTd>(10);
                    cellBuilder.AddComponentParameter(11, "DataLabel", "Name");
                    cellBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(paperBuilder =>
                    {
                        paperBuilder.OpenComponent<MudPaper>(13);
                        paperBuilder.AddComponentParameter(14, "Class", "pa-1 ma-1");
                        paperBuilder.AddComponentParameter(15, "Style", "max-width:500px");
                        paperBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(rowBuilder =>
                        {
                            rowBuilder.OpenElement(17, "div");
                            rowBuilder.AddAttribute(18, "class", "d-flex");

                            rowBuilder.OpenElement(20, "div");
                            rowBuilder.AddAttribute(21, "class", "pa-3");
                            rowBuilder.OpenComponent<MudCheckBox<bool>>(23);
                            rowBuilder.AddComponentParameter(24, "Size", Size.Medium);
                            rowBuilder.AddComponentParameter(25, "Color", Color.Default);
                            rowBuilder.AddComponentParameter(26, "Value", lookupItem.IsSelected);
                            // Writes the flag straight onto the lookup item; confirm later reads
                            // IsSelected from the same objects.
                            rowBuilder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) =>
                            {
                                lookupItem.IsSelected = value;
                            }));
                            rowBuilder.CloseComponent();
                            rowBuilder.CloseElement();

                            rowBuilder.OpenElement(29, "div");
                            rowBuilder.AddAttribute(30, "class", "mr-3");
                            // A picture URL shows an image avatar; otherwise the first letter of
                            // the name is shown. The two branches use different sequence numbers
                            // so the diff treats them as different components.
                            if (!string.IsNullOrWhiteSpace(lookupItem.Item?.PictureUrl))
                            {
                                rowBuilder.OpenComponent<MudAvatar>(32);
                                rowBuilder.AddComponentParameter(33, "Size", Size.Medium);
                                rowBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(avatarBuilder =>
                                {
                                    avatarBuilder.OpenComponent<MudImage>(35);
                                    avatarBuilder.AddComponentParameter(36, "Src", lookupItem.Item.PictureUrl);
                                    avatarBuilder.CloseComponent();
                                }));
                                rowBuilder.CloseComponent();
                            }
                            else
                            {
                                rowBuilder.OpenComponent<MudAvatar>(37);
                                rowBuilder.AddComponentParameter(38, "Size", Size.Medium);
                                rowBuilder.AddComponentParameter(39, "Color", Color.Primary);
                                rowBuilder.AddAttribute(40, "ChildContent", (RenderFragment)(avatarBuilder =>
                                {
                                    avatarBuilder.AddContent(41, lookupItem.Item?.Name.Substring(0, 1));
                                }));
                                rowBuilder.CloseComponent();
                            }
                            rowBuilder.CloseElement();

                            // Stacks the name above the email.
                            rowBuilder.OpenElement(43, "div");
                            rowBuilder.OpenElement(45, "div");
                            rowBuilder.AddContent(47, lookupItem.Item?.Name);
                            rowBuilder.CloseElement();
                            rowBuilder.OpenElement(49, "div");
                            rowBuilder.AddContent(51, lookupItem.Item?.Email);
                            rowBuilder.CloseElement();
                            rowBuilder.CloseElement();

                            rowBuilder.CloseElement();
                        }));
                        paperBuilder.CloseComponent();
                    }));
                    cellBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
