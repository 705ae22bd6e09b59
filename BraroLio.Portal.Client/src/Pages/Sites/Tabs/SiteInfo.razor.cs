/*
 * Builds a site information tab as a Blazor render tree in code, with a site details card, two
 * availability cards and a usage card that holds a chart summary. BuildRenderTree wraps all
 * content in AlsalioSecurePage, and RenderPageContent places a paper and grid inside it.
 * RenderGridItems then fills that grid with the cards. Site fields come from the SiteData
 * parameter and the chart from DataFrame, while card buttons call back to the parent through
 * delegates on PortalSiteTabParameters. The helpers open regions so that repeated calls keep
 * stable, non-clashing sequence numbers for render diffing.
 */
using System;
using BraroLio.Portal.Client.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BraroLio.Portal.Client.Pages.Sites;
using BraroLio.Portal.Client.ViewModel.Site;
using Microsoft.JSInterop;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;
using System.Collections.Immutable;
using BraroLio.Portal.Client.Components.Pages;

namespace BraroLio.Portal.Client.Pages.Sites.Tabs
{
    /// <summary>
    /// The whole component requires an authorized user, and the secure page wrapper below adds an
    /// org, resource and permission check on top of that.
    /// </summary>
    [Authorize]
    public class SiteInfo : MenuPageComponentBase
    {
        /// <summary>
        /// These constants hold SVG path markup that is passed straight to MudIcon as its Icon
        /// value.
        /// </summary>
        private const string InfoIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 7h2v2h-2zm0 4h2v6h-2zm1-9C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8z\"/>";
        private const string CheckCircleIcon = "<path d=\"M0 0h24v24H0V0zm0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16.59 7.58L10 14.17l-3.59-3.58L5 12l5 5 8-8zM12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>";
        private const string HeartIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 21.35l-1.45-1.32C5.4 15.36 2 12.28 2 8.5 2 5.42 4.42 3 7.5 3c1.74 0 3.41.81 4.5 2.09C13.09 3.81 14.76 3 16.5 3 19.58 3 22 5.42 22 8.5c0 3.78-3.4 6.86-8.55 11.54L12 21.35z\"/>";

        /// <summary>
        /// Every field shown on the cards is read through SiteData?., so a null SiteData renders
        /// empty values instead of throwing.
        /// </summary>
        [Parameter]
        public SiteDataDto SiteData { get; set; }
        [Parameter]
        public string Nmi { get; set; }
        [Parameter]
        public DataFrame DataFrame { get; set; }
        [Parameter]
        public PortalSiteTabParameters PortalSiteTabParameters { get; set; }

        /// <summary>
        /// Asks the parent to switch to its "MeterData" tab. Nothing happens if the parameters or
        /// the delegate are unset.
        /// </summary>
        public void OnMeterDataClick()
        {

            this.PortalSiteTabParameters?.NavigateToSiteTab?.Invoke("MeterData");
        }

        public void NavigateToPage()
        {
            // The null-conditional calls make the Site Details button do nothing until the parent
            // supplies a NavigateToPage delegate.
            this.PortalSiteTabParameters?.NavigateToPage?.Invoke();

        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The page content goes in as ChildContent, along with the org code, the "/org/site"
            // resource and Read permission.
            builder.OpenComponent<AlsalioSecurePage>(0);
            builder.AddComponentParameter(1, "Org", AlsalioPortalService.OrgCode);
            builder.AddComponentParameter(2, "Resource", "/org/site");
            builder.AddComponentParameter(3, "Permission", Permission.Read);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderPageContent);
            builder.CloseComponent();
        }

        private void RenderPageContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Style", "margin: 32px 0");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudGrid>(4);
                paper.AddComponentParameter(5, "Justify", Justify.FlexStart);
                paper.AddAttribute(6, "ChildContent", (RenderFragment)RenderGridItems);
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out four grid items in order: details, sensitive load, life support and usage. The
        /// two availability cards take fixed sequences 10 and 11 and open their own regions, so
        /// their inner numbers don't collide with the inline items.
        /// </summary>
        private void RenderGridItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "md", 6);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<AlsalioDashboardCard>(3);
                item.AddComponentParameter(4, "Height", "350px");
                item.AddComponentParameter(5, "Title", "Site Details");
                item.AddComponentParameter(6, "Subtitle", "Exploring Your Site");
                item.AddComponentParameter(7, "OnClick", (Action)NavigateToPage);
                item.AddComponentParameter(8, "ButtonText", "View Accounts");
                item.AddAttribute(9, "ChildContent", (RenderFragment)RenderSiteDetails);
                item.CloseComponent();
            }));
            builder.CloseComponent();

            // Comparing with == true turns a null SiteData or a null/false flag into
            // "unavailable".
            RenderAvailabilityCard(builder, 10, "Sensitive Load", "Sensitive Load Overview", "View sensitive load",
                "Sensitive load", SiteData?.SensitiveLoad == true, CheckCircleIcon, null);

            // This card alone passes an icon style, so when available its icon is coloured by that
            // inline style and not by Color.Primary.
            RenderAvailabilityCard(builder, 11, "Life support", "Life Support Overview", "View life support",
                "Life support", SiteData?.LifeSupport == true, HeartIcon, "color:#ff6158");

            builder.OpenComponent<MudItem>(12);
            builder.AddComponentParameter(13, "xs", 6);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<AlsalioDashboardCard>(15);
                item.AddComponentParameter(16, "Height", "350px");
                item.AddComponentParameter(17, "Title", "Usage");
                item.AddComponentParameter(18, "Subtitle", "Understanding Your Usage");
                item.AddComponentParameter(19, "OnClick", (Action)OnMeterDataClick);
                item.AddComponentParameter(20, "ButtonText", "View usage");
                item.AddAttribute(21, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<ChartSummary>(22);
                    // The DataFrame parameter is forwarded to ChartSummary unchanged, including
                    // null.
                    card.AddComponentParameter(23, "DataFrame", DataFrame);
                    card.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderSiteDetails(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "margin-top:10px");
            AddLabelValuePair(builder, 2, "Site code:", SiteData?.SiteCode);
            AddLabelValuePair(builder, 3, "Account Number:", SiteData?.AccountNumber);
            AddLabelValuePair(builder, 4, "Account Name:", SiteData?.AccountName);
            AddLabelValuePair(builder, 5, "Physical address:", SiteData?.SiteAddress);
            // String concatenation treats null as empty. With name "X" and a null code the value
            // is "X ()", and with a null SiteData it is " ()".
            AddLabelValuePair(builder, 6, "Data Agent:", SiteData?.DataAgentName + " (" + SiteData?.DataAgentCode + ")");
            AddLabelValuePair(builder, 7, "Network:", SiteData?.NetworkName + " (" + SiteData?.NetworkCode + ")");

            builder.OpenComponent<AlsalioLabelValuePair>(8);
            builder.AddComponentParameter(9, "Label", "Meter Type:");
            builder.AddComponentParameter(10, "Value", SiteData?.MeterTypeCode);
            // The Meter Type pair gets extra ValueContent, so a tooltip icon can sit next to the
            // value.
            builder.AddAttribute(11, "ValueContent", (RenderFragment)RenderMeterTypeHint);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void RenderMeterTypeHint(RenderTreeBuilder builder)
        {
            // The comparison ignores case, so "Basic" or "BASIC" shows the tooltip. A null
            // SiteData or MeterTypeCode gives null, which never equals "basic", so nothing is
            // rendered.
            if (SiteData?.MeterTypeCode?.ToLower() == "basic")
            {
                builder.OpenComponent<MudTooltip>(0);
                builder.AddComponentParameter(1, "Text", "Since this meter is a basic meter, data is limited to basic reads");
                builder.AddComponentParameter(2, "Arrow", true);
                builder.AddComponentParameter(3, "Placement", Placement.Top);
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<MudIcon>(5);
                    tooltip.AddComponentParameter(6, "Icon", InfoIcon);
                    tooltip.AddComponentParameter(7, "Color", Color.Primary);
                    tooltip.AddComponentParameter(8, "Size", Size.Small);
                    tooltip.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Wrapping the component in a region gives it its own sequence space, so every call can
        /// reuse 0 to 2 while the caller's sequence argument tells the calls apart.
        /// </summary>
        private static void AddLabelValuePair(RenderTreeBuilder builder, int sequence, string label, string value)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<AlsalioLabelValuePair>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "Value", value);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one feature card whose icon colour and status text depend on available. The item
        /// carries the style "display:none", so the card is built but not displayed.
        /// </summary>
        private static void RenderAvailabilityCard(RenderTreeBuilder builder, int sequence, string title, string subtitle,
            string buttonText, string featureName, bool available, string icon, string availableIconStyle)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 4);
            builder.AddComponentParameter(2, "Style", "display:none");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<AlsalioDashboardCard>(4);
                item.AddComponentParameter(5, "Height", "250px");
                item.AddComponentParameter(6, "Title", title);
                item.AddComponentParameter(7, "Subtitle", subtitle);
                item.AddComponentParameter(8, "ButtonLink", "#");
                item.AddComponentParameter(9, "ButtonText", buttonText);
                item.AddAttribute(10, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenElement(11, "div");
                    card.AddAttribute(12, "style", "justify-content: center; text-align: center; margin-top: 32px;");

                    card.OpenComponent<MudIcon>(13);
                    card.AddComponentParameter(14, "Icon", icon);
                    // Icon colouring has three cases. An unavailable feature gets Color.Secondary,
                    // an available one with a style gets that style, and any other available one
                    // gets Color.Primary. Each branch uses its own sequence number, so the diff
                    // can tell which attribute it added.
                    if (!available)
                    {
                        card.AddComponentParameter(15, "Color", Color.Secondary);
                    }
                    else if (availableIconStyle != null)
                    {
                        card.AddComponentParameter(16, "Style", availableIconStyle);
                    }
                    else
                    {
                        card.AddComponentParameter(17, "Color", Color.Primary);
                    }
                    card.AddComponentParameter(18, "Size", Size.Medium);
                    card.CloseComponent();

                    // For example, featureName "Sensitive load" with available false gives
                    // "Sensitive load is unavailable on your site".
                    string status = featureName + (available ? " is available on your site" : " is unavailable on your site");
                    card.OpenComponent<MudText>(19);
                    card.AddComponentParameter(20, "Typo", Typo.subtitle1);
                    card.AddComponentParameter(21, "Color", Color.Secondary);
                    card.AddComponentParameter(22, "Style", "font-weight: 900; font-size: 12px");
                    card.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, status)));
                    card.CloseComponent();

                    card.CloseElement();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            // The region must close after the component so the caller's later frames fall back to
            // the caller's own sequence numbering.
            builder.CloseRegion();
        }
    }
}
