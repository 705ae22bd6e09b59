/*
 * Renders a table's header bar: an optional title, an optional search box with an add button and
 * extra query content, and a row of tool buttons filtered by permission. During initialisation,
 * the inherited HasPermission check is awaited for each tool item, and the result is stored in the
 * item's HasPermission flag, which rendering then reads. Typing a search updates the local text,
 * raises SearchStringChanged and asks the bound MudTable to reload its server data. A tool button
 * click does the same through ToolButtonClick, passing the button's name. AlsalioTableHeaderparams
 * and AlsalioTableToolItem carry the header's configuration.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraroLio.Portal.Client.Components.UI.AlsalioTable.TableHeader
{
    [Authorize]
    public class AlsalioTableHeader<TRow> : AlsalioComponentBase
    {
        /// <summary>
        /// The default instance keeps Parameters non-null when the parent omits it; its ToolItems
        /// list also starts empty, so the initialisation loop then runs zero times.
        /// </summary>
        [Parameter] public AlsalioTableHeaderparams Parameters { get; set; } = new AlsalioTableHeaderparams();
        [Parameter] public RenderFragment? QueryItems { get; set; }
        /// <summary>
        /// When TableRef is null, search and tool clicks still raise their callbacks, but no reload
        /// is requested.
        /// </summary>
        [Parameter] public MudBlazor.MudTable<TRow>? TableRef { get; set; }
        [Parameter] public EventCallback<string> SearchStringChanged { get; set; }
        [Parameter] public EventCallback<string> ToolButtonClick { get; set; }
        /// <summary>
        /// Displays button on the right side of the header.
        /// </summary>
        [Parameter] public bool ShowButton { get; set; }
        /// <summary>
        /// The button title.
        /// </summary>
        [Parameter] public string ButtonTitle { get; set; }
        /// <summary>
        /// Will be triggered when button is pressed.
        /// </summary>
        [Parameter] public EventCallback OnButtonClick { get; set; }
        /// <summary>
        /// Fed back as the search field's Value on every render, so the typed text stays in the box
        /// across re-renders.
        /// </summary>
        private string _searchString = string.Empty;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Each permission check is awaited in turn, so the component renders again with the
            // permitted buttons once initialisation completes.
            foreach (var n in Parameters.ToolItems)
            {
                n.HasPermission = await HasPermission(n.Permission);
            }
        }

        private void OnSearch(string text)
        {
            // The parent callback is raised first, then the table is asked to fetch its data
            // again; neither call is awaited.
            SearchStringChanged.InvokeAsync(text);
            TableRef?.ReloadServerData();
        }

        private void OnToolButtonClick(string toolButtonName)
        {
            // Works like OnSearch, but passes the clicked tool item's Name, so the parent tells
            // buttons apart only by name.
            ToolButtonClick.InvokeAsync(toolButtonName);
            TableRef?.ReloadServerData();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The outer paper is a transparent 40px flex row; its children appear left to right in
            // the order they are emitted below.
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "d-flex pa-2");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddComponentParameter(3, "Style", "background-color: transparent; height: 40px; align-items:center");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
            {
                // The title cell is emitted only for a non-empty Title, and xs 4 gives it four of
                // the grid's twelve columns.
                if (!string.IsNullOrEmpty(Parameters.Title))
                {
                    paper.OpenComponent<MudItem>(5);
                    paper.AddComponentParameter(6, "Class", "py-4");
                    paper.AddComponentParameter(7, "xs", 4);
                    paper.AddAttribute(8, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudText>(9);
                        item.AddComponentParameter(10, "Typo", Typo.h4);
                        item.AddComponentParameter(11, "Style", "font-size: 30px; font-weight: 600");
                        item.AddAttribute(12, "ChildContent", (RenderFragment)(title => title.AddContent(13, Parameters.Title)));
                        item.CloseComponent();
                    }));
                    paper.CloseComponent();
                }

                // The search box, add button and QueryItems div all depend on IsSearchEnabled;
                // with search off, ShowButton and QueryItems have no effect.
                if (Parameters.IsSearchEnabled)
                {
                    paper.OpenComponent<MudStack>(14);
                    paper.AddComponentParameter(15, "Row", true);
                    paper.AddComponentParameter(16, "AlignItems", AlignItems.Center);
                    paper.AddComponentParameter(17, "Justify", Justify.SpaceBetween);
                    paper.AddAttribute(18, "ChildContent", (RenderFragment)(stack =>
                    {
                        stack.OpenComponent<MudTextField<string>>(19);
                        stack.AddComponentParameter(20, "Variant", Variant.Outlined);
                        stack.AddComponentParameter(21, "Placeholder", "");
                        stack.AddComponentParameter(22, "Value", _searchString);
                        stack.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, s =>
                        {
                            // The field's text is stored before OnSearch runs, so the next render
                            // shows the same text the callback received.
                            _searchString = s;
                            OnSearch(s);
                        }));
                        stack.AddComponentParameter(24, "Style", "background-color: #ffffff; max-width:600px");
                        stack.AddComponentParameter(25, "Class", "mt-0");
                        stack.AddComponentParameter(26, "Margin", Margin.Dense);
                        stack.AddComponentParameter(27, "Adornment", Adornment.Start);
                        stack.AddComponentParameter(28, "AdornmentIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
                        stack.AddComponentParameter(29, "IconSize", Size.Medium);
                        stack.CloseComponent();

                        // The round button sits inside the search stack, so it appears only when
                        // search is enabled and ShowButton is true.
                        if (ShowButton)
                        {
                            stack.OpenComponent<MudFab>(30);
                            stack.AddComponentParameter(31, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                            stack.AddComponentParameter(32, "Color", Color.Primary);
                            stack.AddComponentParameter(33, "Size", Size.Medium);
                            stack.AddComponentParameter(34, "title", ButtonTitle);
                            // OnButtonClick is wrapped as a MouseEventArgs callback for MudFab;
                            // the mouse event arguments are not passed on to the parent.
                            stack.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonClick));
                            stack.CloseComponent();
                        }
                    }));
                    paper.CloseComponent();

                    // The div is emitted even when QueryItems is null, leaving an empty element in
                    // the row.
                    paper.OpenElement(37, "div");
                    if (QueryItems != null)
                    {
                        paper.AddContent(38, QueryItems);
                    }
                    paper.CloseElement();
                }

                // The two spacers take up the free width and push the tool buttons to the
                // right-hand end of the row.
                paper.OpenComponent<MudSpacer>(39);
                paper.CloseComponent();
                paper.OpenComponent<MudSpacer>(41);
                paper.CloseComponent();

                // Tool buttons need the toolbar enabled and a non-null, non-empty list;
                // IsToolBarEnabled defaults to true.
                if (Parameters.IsToolBarEnabled && Parameters.ToolItems != null && Parameters.ToolItems.Count > 0)
                {
                    foreach (var toolItem in Parameters.ToolItems)
                    {
                        // HasPermission stays false until OnInitializedAsync sets it, so tool
                        // buttons are hidden on any render before their permission check finishes.
                        if (!toolItem.HasPermission)
                            continue;

                        paper.OpenComponent<MudTooltip>(42);
                        // The tooltip falls back to the Name when ToolTip is null, empty or
                        // whitespace: Name "Export" with ToolTip " " shows "Export".
                        paper.AddComponentParameter(43, "Text", string.IsNullOrWhiteSpace(toolItem.ToolTip) ? toolItem.Name : toolItem.ToolTip);
                        paper.AddAttribute(44, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<MudButton>(45);
                            // The lambda captures this iteration's toolItem, so each button
                            // reports its own Name.
                            tooltip.AddComponentParameter(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => OnToolButtonClick(toolItem.Name)));
                            tooltip.AddComponentParameter(47, "Variant", Variant.Outlined);
                            tooltip.AddComponentParameter(48, "Color", toolItem.Color);
                            tooltip.AddAttribute(49, "ChildContent", (RenderFragment)(button => button.AddContent(50, toolItem.Name)));
                            tooltip.CloseComponent();
                        }));
                        paper.CloseComponent();
                    }
                }
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Configuration passed as the header's Parameters; search is off and the toolbar is on by
    /// default.
    /// </summary>
    public class AlsalioTableHeaderparams
    {
        public bool IsSearchEnabled { get; set; }
        public string Title { get; set; } = string.Empty;
        public bool IsToolBarEnabled { get; set; } = true;

        public List<AlsalioTableToolItem> ToolItems { get; set; } = new List<AlsalioTableToolItem>();
    }

    /// <summary>
    /// Describes one tool button; Name is both the button caption and the value sent through
    /// ToolButtonClick.
    /// </summary>
    public class AlsalioTableToolItem
    {
        public string Name { get; set; } = string.Empty;
        public string ToolTip { get; set; } = string.Empty;
        public string Icon { get; set; } = @"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-6h2v6zm0-8h-2V7h2v2z""/>";
        public MudBlazor.Color Color { get; set; } = MudBlazor.Color.Primary;
        public ViewModel.General.AlsalioPermissionParameter? Permission { get; set; }
        /// <summary>
        /// Set by AlsalioTableHeader during initialisation from the result for Permission; any
        /// value the caller supplies is overwritten there.
        /// </summary>
        public bool HasPermission { get; set; }
    }
}
