/*
 * Wraps MudTabs so the active tab can follow the URL. The parent passes IdList, the tab ids in
 * panel order, and ActiveId, and OnParametersSet turns ActiveId into the matching panel index
 * PanelId. When the user switches tabs, OnIndexChanged records the new index. If TabPageUrl is
 * set, it also navigates to TabPageUrl/id without a full reload, so the address shows the chosen
 * tab. A captured MudTabs reference lets ChangeActivePanel switch panels from code.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public class AlsalioTabSet : ComponentBase
    {
        [Inject] public NavigationManager? NavigationManager { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public string TabPageUrl { get; set; } = string.Empty;

        /// <summary>
        /// Position i must hold the id of the i-th child tab, because indexes from MudTabs are
        /// looked up here.
        /// </summary>
        [Parameter]
        public string[] IdList { get; set; } = new[] { string.Empty };

        /// <summary>
        /// Null leaves PanelId as it is, so the tab set starts on the first panel.
        /// </summary>
        [Parameter]
        public string? ActiveId { get; set; } = null;


        public int PanelId = 0;

        [Parameter]
        public int  MinHeightViewPortPercentage { get; set; } = 80;

        MudTabs? _tabs = null;

        private Task OnIndexChanged(int e)
        {
            PanelId = e;

            // The length check skips navigation for an index past the list. For example, with
            // TabPageUrl "/org/x/settings", IdList ["general","users"] and e = 1, it navigates to
            // "/org/x/settings/users".
            if (!string.IsNullOrWhiteSpace(TabPageUrl) & IdList != null && IdList?.Length > e)
            {
                NavigationManager?.NavigateTo($"{TabPageUrl}/{IdList[e]}", false, false);
            }

            return Task.CompletedTask;
        }

        // this method allows a parent to change the active panel
        // e.g. when the data model is updated, like a save button editing new state
        public void ChangeActivePanel(string activeId)
        {
            // This does nothing until the first render has captured _tabs. The id is matched
            // against the ID each AlsalioTab gives its MudTabPanel.
            _tabs?.ActivatePanel(activeId, false);
        }

        protected override void OnParametersSet()
        {
            if (ActiveId == null || IdList == null || IdList.Length == 0)
            {
                return;
            }

            // The loop does not stop at a match, so with duplicate ids the last one wins. The
            // comparison ignores case, so "Users" matches "users". With no match, PanelId keeps
            // its previous value.
            for (var i = 0; i < IdList.Length; i++)
            {
                if (string.Equals(IdList[i], ActiveId, StringComparison.OrdinalIgnoreCase))
                {
                    PanelId = i;
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // <MudTabs @ref="_tabs" ActivePanelIndex="PanelId" ActivePanelIndexChanged="OnIndexChanged">
            {
                __builder.OpenComponent<MudBlazor.MudTabs>(0);
                __builder.AddComponentParameter(1, nameof(MudBlazor.MudTabs.ActivePanelIndexChanged), Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, OnIndexChanged));
                // PanelId is passed down on every render, so a change made in OnParametersSet
                // selects that panel.
                __builder.AddComponentParameter(2, nameof(MudBlazor.MudTabs.ActivePanelIndex), PanelId);
                __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    if (ChildContent != null)
                    {

                        // <CascadingValue Name="MinHeightViewPortPercentage" Value="@MinHeightViewPortPercentage">
                        {
                            // Publishes the height percentage under the name that AlsalioTab listens
                            // for.
                            __builder2.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<global::System.Int32>>(4);
                            __builder2.AddComponentParameter(5, "Name", "MinHeightViewPortPercentage");
                            __builder2.AddComponentParameter(6, "Value", MinHeightViewPortPercentage);
                            __builder2.AddAttribute(7, "ChildContent", (RenderFragment)(__builder3 =>
                            {
                                // @ChildContent
                                __builder3.AddContent(8, ChildContent);
                            }));
                            __builder2.CloseComponent();
                        }
                    }
                }));
                // MudTabs hands its instance back after rendering, which fills _tabs for
                // ChangeActivePanel.
                __builder.AddComponentReferenceCapture(9, (__value) => {
                    _tabs = (MudBlazor.MudTabs)__value;
                }
                );
                __builder.CloseComponent();
            }
            
        }
    }
}
