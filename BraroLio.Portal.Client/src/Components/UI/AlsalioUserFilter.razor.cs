/*
 * Renders a filter panel for organisation, role and login status by building the render tree in
 * code rather than markup. Each selection is held in a private field and pushed to the parent
 * through StatusChanged, RoleChanged or OrgChanged as it changes. The parent runs the actual
 * filtering when the Filter button invokes OnFilter. Clear runs OnClearFilter, resets all three
 * selections, reports nulls to the parent and then invokes OnFilter. The parent can also set the
 * current selections through the Update methods, which raise no callbacks.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Model.Entities;


namespace BraroLio.Portal.Client.Components.UI
{
    [Authorize]
    public class AlsalioUserFilter : ComponentBase
    {
        /// <summary>
        /// Inline CSS applied to every label that BuildLabel renders above a field.
        /// </summary>
        private const string LabelStyle = "color:#AFAFB2; font-size:12px; font-weight: 600";
        /// <summary>
        /// SVG markup passed as raw strings to the MudBlazor icon parameters of the autocomplete
        /// and the two buttons.
        /// </summary>
        private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        private const string FilterIcon = "<g><path d=\"M0,0h24 M24,24H0\" fill=\"none\"/><path d=\"M4.25,5.61C6.27,8.2,10,13,10,13v6c0,0.55,0.45,1,1,1h2c0.55,0,1-0.45,1-1v-6c0,0,3.72-4.8,5.74-7.39 C20.25,4.95,19.78,4,18.95,4H5.04C4.21,4,3.74,4.95,4.25,5.61z\"/><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g>";
        private const string ClearIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M5 13h14v-2H5v2zm-2 4h14v-2H3v2zM7 7v2h14V7H7z\"/>";

        /// <summary>
        /// These hide the organisation autocomplete and the status select; the role select is
        /// rendered in every case.
        /// </summary>
        [Parameter] public bool ShowOrg { get; set; } = true;
        [Parameter] public bool ShowStatus { get; set; } = true;

        /// <summary>
        /// Receives null when ClearFilter runs.
        /// </summary>
        [Parameter] public EventCallback<LoginStatus?> StatusChanged { get; set; }
        [Parameter] public List<OrgViewModel> OrgList { get; set; } = new List<OrgViewModel>();
        [Parameter] public EventCallback<string> RoleChanged { get; set; }
        /// <summary>
        /// Carries only the selected organisation's OrgCode, or null when nothing is selected or
        /// the filter is cleared.
        /// </summary>
        [Parameter] public EventCallback<string> OrgChanged { get; set; }
        [Parameter] public Action? OnFilter { get; set; }
        [Parameter] public Action? OnClearFilter { get; set; }
        /// <summary>
        /// These three selections also decide whether the Clear button is rendered.
        /// </summary>
        private LoginStatus? StatusSelected { get; set; }
        private string _roleSelected;
        private OrgViewModel _orgSelected;

        /// <summary>
        /// Holds the same list instance the parent passed in, so SearchOrg reads the parent's list
        /// directly.
        /// </summary>
        private List<OrgViewModel> _orgList = new List<OrgViewModel>();
        protected override Task OnInitializedAsync()
        {
            _orgList = OrgList;
            return base.OnInitializedAsync();
        }
        /// <summary>
        /// The check compares references, so only a new list instance from the parent counts as a
        /// change here.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (OrgList != _orgList)
            {
                _orgList = OrgList;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Empty or null text returns the whole list; otherwise the result is a case-insensitive
        /// substring match on OrgName. For example, "ops" matches an OrgName of "DevOps Team".
        /// </summary>
        private Task<IEnumerable<OrgViewModel>> SearchOrg(string? value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Task.FromResult<IEnumerable<OrgViewModel>>(_orgList);
            }

            // Organisations with a null OrgName are skipped. The Where query is lazy and is
            // enumerated when the autocomplete reads the result.
            return Task.FromResult(_orgList.Where(x => x.OrgName != null && x.OrgName.Contains(value, StringComparison.InvariantCultureIgnoreCase)));
        }

        private void FilterUser()
        {
            OnFilter?.Invoke();
        }
        /// <summary>
        /// Steps run in order: the parent's clear hook runs, each selection is nulled and reported,
        /// the panel re-renders, and the filter runs last. The InvokeAsync calls are not awaited,
        /// so async parent handlers may still be running when OnFilter is invoked.
        /// </summary>
        private void ClearFilter()
        {
            OnClearFilter?.Invoke();
            StatusSelected = null;
            StatusChanged.InvokeAsync(StatusSelected);
            _roleSelected = null;
            RoleChanged.InvokeAsync(_roleSelected);
            _orgSelected = null;
            // _orgSelected was nulled just above, so the parent receives null here.
            OrgChanged.InvokeAsync(_orgSelected?.OrgCode);
            // With all three selections null, this render drops the Clear button.
            StateHasChanged();
            FilterUser();
        }
        /// <summary>
        /// Reports the StatusSelected field, which the select's ValueChanged handler in
        /// BuildRenderTree writes.
        /// </summary>
        private void OnSelectedStatusChanged()
        {
            StatusChanged.InvokeAsync(StatusSelected);
        }

        private void OnSelectedRoleChanged()
        {
            RoleChanged.InvokeAsync(_roleSelected);
        }

        /// <summary>
        /// Stores and reports the organisation in one handler. The organisation can be null, since
        /// the autocomplete is set to reset its value when its text is emptied.
        /// </summary>
        private void OnSelectedOrgChanged(OrgViewModel org)
        {
            _orgSelected = org;
            OrgChanged.InvokeAsync(_orgSelected?.OrgCode);
        }
        /// <summary>
        /// The Update methods set selections without raising any callback and without calling
        /// StateHasChanged, so the panel shows the new values at its next render.
        /// </summary>
        public void UpdateStatusSelected(LoginStatus? status)
        {
            StatusSelected = status;
        }
        public void UpdateRoleSelected(string role)
        {
            _roleSelected = role;
        }
        public void UpdateOrgSelected(OrgViewModel org)
        {
            _orgSelected = org;
        }

        /// <summary>
        /// Sequence numbers are fixed by position in this method. The status loop reuses the same
        /// numbers on each pass, as Blazor expects for repeated content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 1);
            builder.AddComponentParameter(2, "Class", "overflow-hidden");
            builder.AddComponentParameter(3, "Style", "padding:20px 14px; position: sticky; top: 28px; margin:0 30px;");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudGrid>(5);
                paper.AddAttribute(6, "ChildContent", (RenderFragment)(grid =>
                {
                    if (ShowOrg)
                    {
                        grid.OpenComponent<MudItem>(7);
                        grid.AddComponentParameter(8, "xs", 12);
                        grid.AddAttribute(9, "ChildContent", (RenderFragment)(item =>
                        {
                            BuildLabel(item, 10, "ORGANISATION");
                            item.OpenComponent<MudAutocomplete<OrgViewModel>>(11);
                            item.AddComponentParameter(12, "Margin", Margin.Dense);
                            item.AddComponentParameter(13, "Dense", true);
                            // The current selection is passed back in on each render, so values
                            // set through ClearFilter or the Update methods appear in the
                            // autocomplete.
                            item.AddComponentParameter(14, "Value", _orgSelected);
                            // The cancellation token from the autocomplete is ignored, and
                            // SearchOrg completes synchronously.
                            item.AddComponentParameter(15, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<OrgViewModel>>>((text, token) => SearchOrg(text)));
                            item.AddComponentParameter(16, "ResetValueOnEmptyText", true);
                            // A null organisation displays as null and an organisation without a
                            // name as an empty string.
                            item.AddComponentParameter(17, "ToStringFunc", new Func<OrgViewModel, string>(e => e == null ? null : e.OrgName ?? ""));
                            item.AddComponentParameter(18, "CoerceValue", true);
                            item.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<OrgViewModel>(this, OnSelectedOrgChanged));
                            item.AddComponentParameter(20, "AdornmentIcon", SearchIcon);
                            item.AddComponentParameter(21, "Variant", Variant.Outlined);
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }

                    grid.OpenComponent<MudItem>(22);
                    grid.AddComponentParameter(23, "xs", 12);
                    grid.AddAttribute(24, "ChildContent", (RenderFragment)(item =>
                    {
                        BuildLabel(item, 25, "ROLE");
                        item.OpenComponent<MudSelect<string>>(26);
                        item.AddComponentParameter(27, "Margin", Margin.Dense);
                        item.AddComponentParameter(28, "Label", "");
                        item.AddComponentParameter(29, "Variant", Variant.Outlined);
                        item.AddComponentParameter(30, "AnchorOrigin", Origin.BottomCenter);
                        // The role select uses two callbacks: SelectedValuesChanged notifies the
                        // parent, while ValueChanged only stores the value locally.
                        item.AddComponentParameter(31, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, OnSelectedRoleChanged));
                        item.AddComponentParameter(32, "Value", _roleSelected);
                        item.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _roleSelected = value));
                        item.AddAttribute(34, "ChildContent", (RenderFragment)(select =>
                        {
                            // The role choices are fixed strings, and the chosen string is what
                            // RoleChanged sends to the parent.
                            BuildRoleItem(select, 35, "User");
                            BuildRoleItem(select, 36, "Admin");
                            BuildRoleItem(select, 37, "Owner");
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    if (ShowStatus)
                    {
                        grid.OpenComponent<MudItem>(38);
                        grid.AddComponentParameter(39, "xs", 12);
                        grid.AddAttribute(40, "ChildContent", (RenderFragment)(item =>
                        {
                            BuildLabel(item, 41, "STATUS");
                            item.OpenComponent<MudSelect<LoginStatus?>>(42);
                            item.AddComponentParameter(43, "Label", "");
                            item.AddComponentParameter(44, "Variant", Variant.Outlined);
                            item.AddComponentParameter(45, "AnchorOrigin", Origin.BottomCenter);
                            item.AddComponentParameter(46, "Margin", Margin.Dense);
                            item.AddComponentParameter(47, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<LoginStatus?>>(this, OnSelectedStatusChanged));
                            // Passing StatusSelected back in keeps the select in step with
                            // ClearFilter and UpdateStatusSelected.
                            item.AddComponentParameter(48, "Value", StatusSelected);
                            item.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<LoginStatus?>(this, value => StatusSelected = value));
                            item.AddAttribute(50, "ChildContent", (RenderFragment)(select =>
                            {
                                // Each LoginStatus member becomes one item. No null item is added,
                                // so only Clear returns the status to none.
                                foreach (LoginStatus? status in Enum.GetValues(typeof(LoginStatus)))
                                {
                                    select.OpenComponent<MudSelectItem<LoginStatus?>>(51);
                                    select.AddComponentParameter(52, "Value", status);
                                    // The foreach variable is fresh on each pass, so each item's
                                    // lambda shows its own status through its ToString text.
                                    select.AddAttribute(53, "ChildContent", (RenderFragment)(text => text.AddContent(54, status)));
                                    select.CloseComponent();
                                }
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }
                }));
                paper.CloseComponent();

                // The Filter button is rendered in every case and only invokes OnFilter; the
                // selections have already reached the parent through the change callbacks.
                paper.OpenComponent<MudButton>(55);
                paper.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, FilterUser));
                paper.AddComponentParameter(57, "Size", Size.Medium);
                paper.AddComponentParameter(58, "EndIcon", FilterIcon);
                paper.AddComponentParameter(59, "Style", "justify-content: space-between;");
                paper.AddComponentParameter(60, "Class", "mt-2");
                paper.AddComponentParameter(61, "FullWidth", true);
                paper.AddComponentParameter(62, "Variant", Variant.Filled);
                paper.AddComponentParameter(63, "Color", Color.Primary);
                paper.AddAttribute(64, "ChildContent", (RenderFragment)(text => text.AddContent(65, "Filter")));
                paper.CloseComponent();

                // The Clear button appears only when at least one selection is set. For example, a
                // role of "Admin" alone is enough.
                if (StatusSelected.HasValue || _roleSelected != null || _orgSelected != null)
                {
                    paper.OpenComponent<MudButton>(66);
                    paper.AddComponentParameter(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
                    paper.AddComponentParameter(68, "Size", Size.Medium);
                    paper.AddComponentParameter(69, "EndIcon", ClearIcon);
                    paper.AddComponentParameter(70, "Style", "justify-content: space-between;");
                    paper.AddComponentParameter(71, "Class", "mt-2");
                    paper.AddComponentParameter(72, "FullWidth", true);
                    paper.AddComponentParameter(73, "Variant", Variant.Outlined);
                    paper.AddComponentParameter(74, "Color", Color.Secondary);
                    paper.AddAttribute(75, "ChildContent", (RenderFragment)(text => text.AddContent(76, "Clear")));
                    paper.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The region gives the label its own sequence space, so the inner numbers 0 to 4 cannot
        /// clash with the caller's numbers. Each call site passes its own outer sequence number.
        /// </summary>
        private static void BuildLabel(RenderTreeBuilder builder, int sequence, string label)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.subtitle1);
            builder.AddComponentParameter(2, "Style", LabelStyle);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, label)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The region scopes the item's inner sequence numbers in the same way as BuildLabel. The
        /// role string serves as the item's value, and no child content is set.
        /// </summary>
        private static void BuildRoleItem(RenderTreeBuilder builder, int sequence, string role)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudSelectItem<string>>(0);
            builder.AddComponentParameter(1, "Value", role);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
