/*
 * Renders a dialog, built by hand in BuildRenderTree, where the user picks a group and a
 * permission and grants that permission on the resource passed in. OnInitializedAsync awaits the
 * cascaded OrgService task, and OnParametersSetAsync then fills GroupList from the memory-cache
 * API when the caller passed none, leaving out groups whose ids are in ExistingGroupIds. The
 * autocomplete feeds SearchGroup and SelectedGroupChanged, and the permission select writes
 * _selectedPermission. The process button calls OnSave, which sends one grant through the org
 * service's API and closes the dialog. A tree-node data class with title, icon, child set and
 * expansion state sits beside the component.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Admin.Resources
{
    /// <summary>
    /// The class overrides neither Equals nor GetHashCode, so the TreeItems set compares child
    /// nodes by reference: two nodes with the same title and icon are both kept.
    /// </summary>
    internal class TreeItemData
    {
        public string Title { get; set; } = string.Empty;
        public string Icon { get; set; } = string.Empty;
        public int? Number { get; set; }
        public HashSet<TreeItemData> TreeItems { get; set; } = new();
        public bool CanExpand { get; set; } = false;

        public Color IconColor { get; set; }
        public bool IsExpanded { get; set; } = false;
        public bool Selected { get; set; } = false;
        /// <summary>
        /// The property initializer sets CanExpand to false, but this constructor's default
        /// argument is true, so a node built without naming canExpand can expand.
        /// </summary>
        public TreeItemData(string title, string icon, int? number = null, bool canExpand = true)
        {
            Title = title;
            Icon = icon;

            Number = number;

            CanExpand = canExpand;
        }

        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public ResourceItemDto Source { get; set; }
    }

    [Authorize()]
    public class AddGroupToResourceOverlay : ComponentBase
    {
        /// <summary>
        /// SVG path markup handed to the close button as its Icon string.
        /// </summary>
        private const string CloseIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>";

        /// <summary>
        /// Added as raw markup after the dialog. The rule makes the dark overlay scrim black at 85%
        /// opacity, so the page behind the dialog is mostly hidden.
        /// </summary>
        private const string OverlayStyle = "<style>\r\n    .mud-overlay .mud-overlay-scrim.mud-overlay-dark {\r\n        background-color: rgb(0 0 0 / 85%);\r\n    }\r\n</style>";

        [Inject]
        private AlsalioPortalService PortalService { get; set; }

        /// <summary>
        /// Stays null when no OrgService task cascades in, and then both the group load and OnSave
        /// return early.
        /// </summary>
        private OrgService? _orgService;

        /// <summary>
        /// Null until the autocomplete reports a choice, and OnSave sends nothing while it is null.
        /// </summary>
        private GroupItemDto? _selectedGroup;
        /// <summary>
        /// Holds the enum's default value until the select raises ValueChanged. It is also fed back
        /// as the select's Value on each render.
        /// </summary>
        private Permission _selectedPermission;

        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        [CascadingParameter]
        public Task<OrgService> OrgServiceProvider { get; set; }

        [Parameter]
        public required ResourceItemDto SelectedResource { get; set; }

        /// <summary>
        /// Ids of groups that already have a grant on this resource. They filter the loaded list
        /// and are checked again in OnSave.
        /// </summary>
        [Parameter]
        public List<int> ExistingGroupIds { get; set; } = new List<int>();

        /// <summary>
        /// A non-empty list from the caller is used as given, without the ExistingGroupIds filter.
        /// </summary>
        [Parameter]
        public List<GroupItemDto> GroupList { get; set; } = new List<GroupItemDto>();

        /// <summary>
        /// Whenever this is non-empty, the Add Group button is disabled and the error component is
        /// shown with this text.
        /// </summary>
        private string _errorMessage { get; set; } = string.Empty;

        /// <summary>
        /// The sequence numbers are fixed literals so that Blazor's diff can match frames between
        /// renders. They must stay unique and must not be computed in loops or conditions.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddComponentParameter(1, "Gutters", false);
            builder.AddComponentParameter(2, "Style", "background-color:transparent;border:none;box-shadow: 0px 0px #fff;overflow-y:hidden");
            builder.AddAttribute(3, "DialogContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<MudCard>(4);
                dialogBuilder.AddComponentParameter(5, "Elevation", 0);
                dialogBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.OpenComponent<MudCardHeader>(7);
                    cardBuilder.AddAttribute(8, "CardHeaderContent", (RenderFragment)(headerBuilder =>
                    {
                        headerBuilder.OpenComponent<MudText>(9);
                        headerBuilder.AddComponentParameter(10, "Typo", Typo.h6);
                        headerBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(textBuilder =>
                        {
                            textBuilder.AddContent(12, "Select Group and Permission");
                        }));
                        headerBuilder.CloseComponent();
                    }));
                    cardBuilder.AddAttribute(13, "CardHeaderActions", (RenderFragment)(actionsBuilder =>
                    {
                        actionsBuilder.OpenComponent<MudTooltip>(14);
                        actionsBuilder.AddComponentParameter(15, "Text", "Close Lookup");
                        actionsBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(tooltipBuilder =>
                        {
                            tooltipBuilder.OpenComponent<MudIconButton>(18);
                            tooltipBuilder.AddComponentParameter(19, "Icon", CloseIcon);
                            // The callback is bound to this component, so it re-renders after the
                            // click. Cancel closes the dialog as cancelled.
                            tooltipBuilder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLookupClose));
                            tooltipBuilder.AddComponentParameter(21, "Color", Color.Default);
                            tooltipBuilder.CloseComponent();
                        }));
                        actionsBuilder.CloseComponent();
                    }));
                    cardBuilder.CloseComponent();

                    cardBuilder.OpenComponent<MudCardContent>(22);
                    cardBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(contentBuilder =>
                    {
                        contentBuilder.OpenElement(24, "div");
                        contentBuilder.OpenComponent<AlsalioAutoComplete<GroupItemDto>>(25);
                        contentBuilder.AddComponentParameter(26, "Label", "Select Group");
                        // Disabled while the list is empty, for example before the load finishes
                        // or when every group was filtered out.
                        contentBuilder.AddComponentParameter(27, "Disabled", GroupList.Count == 0);
                        contentBuilder.AddComponentParameter(28, "SearchFunc", new Func<string, Task<IEnumerable<GroupItemDto>>>(SearchGroup));
                        contentBuilder.AddComponentParameter(29, "DataList", GroupList?.ToArray());
                        contentBuilder.AddComponentParameter(30, "ItemName", new Func<GroupItemDto, string>(g => g.GroupName));
                        contentBuilder.AddComponentParameter(31, "AutocompleteValueChanged", EventCallback.Factory.Create<GroupItemDto>(this, SelectedGroupChanged));
                        contentBuilder.CloseComponent();
                        contentBuilder.CloseElement();

                        contentBuilder.OpenElement(32, "div");
                        contentBuilder.AddAttribute(33, "class", "mt-5");
                        contentBuilder.OpenComponent<MudSelect<Permission>>(34);
                        contentBuilder.AddComponentParameter(35, "Margin", Margin.Dense);
                        contentBuilder.AddComponentParameter(36, "Label", "Permission");
                        contentBuilder.AddComponentParameter(37, "Variant", Variant.Outlined);
                        contentBuilder.AddComponentParameter(38, "AnchorOrigin", Origin.BottomCenter);
                        contentBuilder.AddComponentParameter(39, "Value", _selectedPermission);
                        // Because the callback's receiver is this component, it re-renders after
                        // the assignment and passes the new value back in as Value.
                        contentBuilder.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<Permission>(this, (Permission value) =>
                        {
                            _selectedPermission = value;
                        }));
                        contentBuilder.AddAttribute(41, "ChildContent", (RenderFragment)(selectBuilder =>
                        {
                            // The seven options are listed by hand in a fixed order, so a new
                            // Permission member appears here only if an item is added.
                            selectBuilder.OpenComponent<MudSelectItem<Permission>>(42);
                            selectBuilder.AddComponentParameter(43, "Value", Permission.None);
                            selectBuilder.CloseComponent();

                            selectBuilder.OpenComponent<MudSelectItem<Permission>>(44);
                            selectBuilder.AddComponentParameter(45, "Value", Permission.Read);
                            selectBuilder.CloseComponent();

                            selectBuilder.OpenComponent<MudSelectItem<Permission>>(46);
                            selectBuilder.AddComponentParameter(47, "Value", Permission.Create);
                            selectBuilder.CloseComponent();

                            selectBuilder.OpenComponent<MudSelectItem<Permission>>(48);
                            selectBuilder.AddComponentParameter(49, "Value", Permission.Update);
                            selectBuilder.CloseComponent();

                            selectBuilder.OpenComponent<MudSelectItem<Permission>>(50);
                            selectBuilder.AddComponentParameter(51, "Value", Permission.Manage);
                            selectBuilder.CloseComponent();

                            selectBuilder.OpenComponent<MudSelectItem<Permission>>(52);
                            selectBuilder.AddComponentParameter(53, "Value", Permission.Edit);
                            selectBuilder.CloseComponent();

                            selectBuilder.OpenComponent<MudSelectItem<Permission>>(54);
                            selectBuilder.AddComponentParameter(55, "Value", Permission.Full);
                            selectBuilder.CloseComponent();
                        }));
                        contentBuilder.CloseComponent();
                        contentBuilder.CloseElement();
                    }));
                    cardBuilder.CloseComponent();

                    cardBuilder.OpenComponent<MudCardActions>(56);
                    cardBuilder.AddAttribute(57, "ChildContent", (RenderFragment)(cardActionsBuilder =>
                    {
                        cardActionsBuilder.OpenElement(58, "div");
                        cardActionsBuilder.AddAttribute(59, "class", "pa-2 mb-2");
                        cardActionsBuilder.OpenComponent<AlsalioProcessButton>(60);
                        cardActionsBuilder.AddComponentParameter(61, "ExceptionDetail", false);
                        cardActionsBuilder.AddComponentParameter(62, "Disabled", !string.IsNullOrEmpty(_errorMessage));
                        cardActionsBuilder.AddComponentParameter(63, "Text", "Add Group");
                        cardActionsBuilder.AddComponentParameter(64, "Color", Color.Primary);
                        // OnSave's bool result goes back to the process button.
                        cardActionsBuilder.AddComponentParameter(65, "OnClick", new Func<Task<bool>>(OnSave));
                        cardActionsBuilder.AddComponentParameter(66, "Success", "Saved successfully");
                        cardActionsBuilder.CloseComponent();
                        cardActionsBuilder.CloseElement();

                        cardActionsBuilder.OpenComponent<AlsalioErrorMessage>(67);
                        cardActionsBuilder.AddComponentParameter(68, "Message", _errorMessage);
                        cardActionsBuilder.AddComponentParameter(69, "Size", AlsalioErrorMessage.ErrorSize.Small);
                        cardActionsBuilder.AddComponentParameter(70, "Visible", !string.IsNullOrEmpty(_errorMessage));
                        cardActionsBuilder.CloseComponent();
                    }));
                    cardBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            // Emitted after the dialog component closes, so the style block sits at the root of
            // this component's output.
            builder.AddMarkupContent(71, OverlayStyle);
        }

        /// <summary>
        /// Blazor runs OnParametersSetAsync only after this task completes, so _orgService is
        /// already set when the first group load runs.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (OrgServiceProvider is null )
            {
                return;
            }

            _orgService = await OrgServiceProvider;
        }

        protected override async Task OnParametersSetAsync()
        {
          

            await base.OnParametersSetAsync();
            if (_orgService is null)
            {
                return;
            }

            // This runs after every parameter update, and the empty-list check stops a reload once
            // groups are present. If every group was filtered out, the list stays empty and the
            // next update loads it again.
            if (GroupList.Count == 0)
            {

                var loginId = _orgService.UserDataDto.LoginId;
                var result = await PortalService.MemoryCacheApi
                                                .GetOrganizations();
                
                var displayData = result.Items;

                if (displayData is not null && displayData.Count > 0)
                {

                    // Picks the organisation whose OrgCode equals the portal's current code. If
                    // none matches, the method returns and GroupList stays empty.
                    var loginOrgIem =
                            from org in result.Items
                            where org.OrgCode == PortalService.OrgCode
                            select org;

                    var loginOrgIemFirst = loginOrgIem.FirstOrDefault();
                    if (loginOrgIemFirst is null)
                    {
                        return;
                    }

                    // The login id is passed as text, together with the org id and code found
                    // above, to fetch the groups visible to this login.
                    var myLoginData = await PortalService.MemoryCacheApi.MyLoginData(loginId.ToString(), isForce: false);


                    var groupListResult = await PortalService.MemoryCacheApi.GetGroups(myLoginData, loginOrgIemFirst.OrgId , loginOrgIemFirst.OrgCode);


                    // Example: ExistingGroupIds [3, 7] and loaded groups 3, 5, 7 and 9 leave
                    // GroupList holding 5 and 9.
                    GroupList = groupListResult.Items
                            .Where(gr => !ExistingGroupIds.Contains(gr.GroupId))
                            .ToList();

                    

                }
            }

        }


        public void OnLookupClose()
        {
            MudDialog.Cancel();
        }


        /// <summary>
        /// An empty query returns the whole list. Otherwise the match ignores case, so "adm"
        /// matches both "Admins" and "SysAdmin".
        /// </summary>
        private async Task<IEnumerable<GroupItemDto>> SearchGroup(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return GroupList;
            }

            // The Where is lazy and runs only when the autocomplete enumerates the result, so it
            // sees GroupList as it is at that moment.
            return await Task.FromResult(GroupList
                  .Where(x => x.GroupName.Contains(value, StringComparison.InvariantCultureIgnoreCase)
                    ));
        }

        private async Task SelectedGroupChanged(GroupItemDto selectedListItem)
        {
               

            _selectedGroup = selectedListItem;
            // No asynchronous work: the choice is only stored, and the grant is sent later from
            // OnSave.
            await Task.CompletedTask;
        }

        /// <summary>
        /// OnSave returns false when there is no OrgService, no group is chosen or the grant call
        /// fails. In every other case it returns true.
        /// </summary>
        public async Task<bool> OnSave()
        {
            if (_orgService is null)
            {
                return false;
            }

            if (_selectedGroup is not null && _selectedGroup.GroupId != 0)
            {
                // A group already in ExistingGroupIds skips the API call but still reaches the
                // close below. Example: with ExistingGroupIds [3], choosing group 3 sends no
                // request, closes the dialog and returns true.
                if (ExistingGroupIds.Count == 0 || !ExistingGroupIds.Contains(_selectedGroup.GroupId))
                {
                    // The permission is whatever the select shows, including None, and the
                    // resource id comes from SelectedResource.
                    GrantUpdateDto grantUpdateDto = new()
                    {
                        GroupId = _selectedGroup.GroupId,
                        ResourceId = SelectedResource.ResourceId,
                        Permission = _selectedPermission
                    };


                    // Any exception from CreateAsync is swallowed and turned into false. The
                    // dialog then stays open, so the user can try again.
                    try
                    {
                        await _orgService.Api.Grant
                                     .CreateAsync(grantUpdateDto);
                    }

                    catch (Exception)
                    {

                        return false;
                    }
                }


                // The dialog closes only when a group with a non-zero id was chosen. Otherwise
                // nothing is sent, the dialog stays open, and false is returned to the button.
                MudDialog.Close();
                return true;
            }

            return false;
        }
    }


}
