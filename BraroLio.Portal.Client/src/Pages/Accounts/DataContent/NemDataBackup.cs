/*
 * Renders a Blazor page of NEM data download options and file-availability views, filled with
 * randomly generated data. OnParametersSet calls GenerateRandomData, which rebuilds _fileItems and
 * _monthItems before the first render. BuildRenderTree then reads those lists, together with the
 * _recreate, _zip and _showItemDetail flags, to lay out two option cards and three file grids.
 * Clicking any file tile calls OnClickFileItem, which flips _showItemDetail, and every grid then
 * shows or hides its detail column at the same time. Month tiles take their background colour from
 * CalculateColor, which shades each tile by the share of existing files.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Client.Pages.Accounts.DataContent;

/// <summary>
/// The Authorize attribute asks the framework's authorization-aware routing to render this
/// component only for an authorized user.
/// </summary>
[Authorize]
public class NemDataBackup : ComponentBase
{ 
    /// <summary>
    /// SVG path markup passed to each option card's MudIcon as its Icon value; MudIcon places it
    /// inside its own svg element, so only the inner path elements belong in this string.
    /// </summary>
    private const string ScheduleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11.99 2C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/><path d=\"M12.5 7H11v6l5.25 3.15.75-1.23-4.5-2.67z\"/>";

    /// <summary>
    /// Holds one site's file entry. SiteCode is the text shown on the larger tiles, and a null
    /// DownloadUrl marks the file as missing, which the grids paint lightgrey instead of
    /// yellowgreen.
    /// </summary>
    public class NEMFileItemsViewModel
    {
        public string SiteCode { get; set; }
        public string Address { get; set; }
        public string DownloadUrl { get; set; }
    }
    /// <summary>
    /// Holds one month tile. Color is a finished CSS colour string from CalculateColor, and the two
    /// counts render as ExistingFiles/TotalFiles, for example 15/30. The counts are nullable, and a
    /// null count renders as empty text on its side of the slash.
    /// </summary>
    public class NEMMonthItemsViewModel
    {
        public string Month { get; set; }
        public int? TotalFiles { get; set; }
        public int? ExistingFiles { get; set; }
        public string Color { get; set; }
    }

    /// <summary>
    /// Starts as an empty list, so the month loop in BuildRenderTree always has a list to walk.
    /// GenerateRandomMonthItems replaces the list with a new one rather than clearing it.
    /// </summary>
    private List<NEMMonthItemsViewModel> _monthItems = new();
    /// <summary>
    /// Has no initial value, but BuildRenderTree walks this list in all three grids, so it must be
    /// assigned before any render. OnParametersSet does this through GenerateRandomData.
    /// </summary>
    private List<NEMFileItemsViewModel> _fileItems;
    /// <summary>
    /// Written only by the "Zip all file together" switch.
    /// </summary>
    private bool _zip;
    /// <summary>
    /// Set by the "Recreate all existing files" switch. The estimate card reads it and shows "2h
    /// 32min" when it is true and "20min" when it is false.
    /// </summary>
    private bool _recreate;
    /// <summary>
    /// Shared by all three file grids. When true, each grid narrows its tile column to 6 of 12
    /// units and adds a 6-unit detail column beside it. When false, the tiles take the full 12
    /// units.
    /// </summary>
    private bool _showItemDetail;

    /// <summary>
    /// Builds the whole page as one render tree: an outer div holding a two-card options grid and
    /// three file cards, followed by a style block. The integer passed to each builder call is a
    /// sequence number that the renderer uses to match frames between renders. Each number belongs
    /// to one code location and stays the same on every pass, including every iteration of a loop,
    /// so the diff pairs loop items by their position.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "style", "margin-top: 12px");
        __builder.OpenComponent<global::MudBlazor.MudGrid>(2);
        // The top grid holds two equal cards. With xs 12 and md 12 they stack at full width on
        // small and medium screens, and lg 6 places them side by side on large screens.
        __builder.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::MudBlazor.MudItem>(4);
            __builder2.AddComponentParameter(5, "xs", 12);
            __builder2.AddComponentParameter(6, "md", 12);
            __builder2.AddComponentParameter(7, "lg", 6);
            __builder2.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudPaper>(9);
                __builder3.AddComponentParameter(10, "Class", "nem-data-card");
                __builder3.AddComponentParameter(11, "Elevation", 0);
                __builder3.AddAttribute(12, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenElement(13, "div");
                    __builder4.AddAttribute(14, "class", "nem-data-content-container");
                    // An empty click handler on the card body, so clicking the card outside its
                    // switches changes no state.
                    __builder4.AddAttribute(15, "onclick", new Action(() => { }));
                    __builder4.OpenElement(16, "div");
                    __builder4.AddAttribute(17, "class", "nem-data-title");
                    __builder4.OpenComponent<global::MudBlazor.MudIcon>(18);
                    __builder4.AddComponentParameter(19, "Class", "nem-data-title-icon");
                    __builder4.AddComponentParameter(20, "Icon", ScheduleIcon);
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(21, "\r\n                    ");
                    __builder4.OpenComponent<global::BraroLio.Portal.Controls.AlsalioText>(22);
                    __builder4.AddComponentParameter(23, "Typo", Typo.subtitle2);
                    __builder4.AddAttribute(24, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(25, "Download actions");
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(26, "\r\n                ");
                    __builder4.OpenElement(27, "div");
                    __builder4.AddAttribute(28, "class", "nem-data-info-container");
                    // The inline display: block overrides the flex display that the
                    // nem-data-info-container class sets in the style block, so the two switches
                    // stack vertically instead of spreading across the row.
                    __builder4.AddAttribute(29, "style", "display: block");
                    __builder4.OpenComponent<global::MudBlazor.MudSwitch<bool>>(30);
                    __builder4.AddComponentParameter(31, "Color", global::MudBlazor.Color.Primary);
                    __builder4.AddComponentParameter(32, "Label", "Recreate all existing files");
                    __builder4.AddComponentParameter(33, "Value", _recreate);
                    // The change callback writes the toggled value into _recreate. Its receiver is
                    // this component, so the page re-renders and the estimate text on the second
                    // card updates immediately.
                    __builder4.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _recreate = __value, _recreate)));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(35, "\r\n                    ");
                    __builder4.OpenComponent<global::MudBlazor.MudSwitch<bool>>(36);
                    __builder4.AddComponentParameter(37, "Color", global::MudBlazor.Color.Primary);
                    __builder4.AddComponentParameter(38, "Label", "Zip all file together");
                    __builder4.AddComponentParameter(39, "Value", _zip);
                    // Same two-way pattern as the recreate switch, writing into _zip.
                    __builder4.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _zip = __value, _zip)));
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                    __builder4.CloseElement();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(41, "\r\n    ");
            __builder2.OpenComponent<global::MudBlazor.MudItem>(42);
            __builder2.AddComponentParameter(43, "xs", 12);
            __builder2.AddComponentParameter(44, "md", 12);
            __builder2.AddComponentParameter(45, "lg", 6);
            __builder2.AddAttribute(46, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudPaper>(47);
                __builder3.AddComponentParameter(48, "Class", "nem-data-card");
                __builder3.AddComponentParameter(49, "Elevation", 0);
                __builder3.AddAttribute(50, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenElement(51, "div");
                    __builder4.AddAttribute(52, "class", "nem-data-content-container");
                    __builder4.AddAttribute(53, "onclick", new Action(() => { }));
                    __builder4.OpenElement(54, "div");
                    __builder4.AddAttribute(55, "class", "nem-data-title");
                    __builder4.OpenComponent<global::MudBlazor.MudIcon>(56);
                    __builder4.AddComponentParameter(57, "Class", "nem-data-title-icon");
                    __builder4.AddComponentParameter(58, "Icon", ScheduleIcon);
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(59, "\r\n                    ");
                    __builder4.OpenComponent<global::BraroLio.Portal.Controls.AlsalioText>(60);
                    __builder4.AddComponentParameter(61, "Typo", Typo.subtitle2);
                    __builder4.AddAttribute(62, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(63, "Estimate time: ");
                        // Picks the estimate from _recreate: true gives "Estimate time: 2h 32min"
                        // and false gives "Estimate time: 20min".
                        __builder5.AddContent(64, _recreate? "2h 32min": "20min");
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(65, "<br>");
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(66, "\r\n                ");
                    __builder4.OpenElement(67, "div");
                    __builder4.AddAttribute(68, "class", "nem-data-info-container");
                    __builder4.AddAttribute(69, "style", "display: block");
                    __builder4.OpenComponent<global::MudBlazor.MudButton>(70);
                    __builder4.AddComponentParameter(71, "Color", global::MudBlazor.Color.Primary);
                    __builder4.AddComponentParameter(72, "Variant", global::MudBlazor.Variant.Filled);
                    __builder4.AddAttribute(73, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(74, "Submit Job Request");
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                    __builder4.CloseElement();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(75, "\r\n\r\n");
        // First file card: a count line, a strip of month tiles built from _monthItems, a month
        // caption, a search field, and the site tile grid with its optional detail column. Its
        // inline height of 600px overrides the 140px height that the nem-data-card class sets.
        __builder.OpenComponent<global::MudBlazor.MudPaper>(76);
        __builder.AddComponentParameter(77, "Class", "nem-data-card");
        __builder.AddComponentParameter(78, "Elevation", 0);
        __builder.AddComponentParameter(79, "Style", "height: 600px; margin: 12px 0");
        __builder.AddAttribute(80, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddMarkupContent(81, "<div></div>\r\n    ");
            __builder2.OpenComponent<global::BraroLio.Portal.Controls.AlsalioText>(82);
            __builder2.AddComponentParameter(83, "Typo", Typo.subtitle2);
            __builder2.AddComponentParameter(84, "FontWeight", TextFontWeight.Medium);
            __builder2.AddComponentParameter(85, "Style", "color: var(--mud-palette-text-secondary);");
            __builder2.AddAttribute(86, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                // The count text is a fixed string and is not computed from _fileItems or
                // _monthItems.
                __builder3.AddContent(87, "Existing files: 165/1312");
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(88, "\r\n    ");
            __builder2.OpenElement(89, "div");
            __builder2.AddAttribute(90, "style", "display: flex; justify-content: space-between; margin-top: 12px");
            // Renders one tile per month entry, twelve after GenerateRandomMonthItems. The tiles
            // sit in a flex row with space-between, so they spread across the card. Each tile's
            // background comes from item.Color.
            foreach (var item in _monthItems)
            {
                __builder2.OpenElement(91, "div");
                // The tile's colour is added to the fixed size and padding rules, so changing
                // CalculateColor's output format changes only the background-color declaration.
                __builder2.AddAttribute(92, "style", "border-radius: 5px; padding: 5px; height: 80px; width: 100px; " + (
                    $" background-color: {item.Color};" +
                    $" cursor: pointer"
                ));
                __builder2.OpenComponent<global::BraroLio.Portal.Controls.AlsalioText>(93);
                __builder2.AddComponentParameter(94, "FontWeight", TextFontWeight.Medium);
                __builder2.AddComponentParameter(95, "Typo", Typo.body1);
                __builder2.AddAttribute(96, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(97, item.Month);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(98, "\r\n                ");
                __builder2.OpenComponent<global::BraroLio.Portal.Controls.AlsalioText>(99);
                __builder2.AddComponentParameter(100, "FontWeight", TextFontWeight.SemiBold);
                __builder2.AddComponentParameter(101, "Typo", Typo.body2);
                __builder2.AddComponentParameter(102, "Style", "color: var(--mud-palette-text-secondary);");
                __builder2.AddAttribute(103, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    // ExistingFiles and TotalFiles are added as separate content frames around a
                    // "/" text frame, which produces text such as 15/30.
                    __builder3.AddContent(104, item.ExistingFiles);
                    __builder3.AddContent(105, "/");
                    __builder3.AddContent(106, item.TotalFiles);
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            __builder2.CloseElement();
            __builder2.AddMarkupContent(107, "\r\n    ");
            __builder2.OpenElement(108, "div");
            __builder2.AddAttribute(109, "style", "margin-top: 12px");
            __builder2.OpenComponent<global::BraroLio.Portal.Controls.AlsalioText>(110);
            __builder2.AddComponentParameter(111, "FontWeight", TextFontWeight.Regular);
            __builder2.AddComponentParameter(112, "Typo", Typo.subtitle2);
            __builder2.AddComponentParameter(113, "Style", "color: var(--mud-palette-text-secondary);");
            __builder2.AddAttribute(114, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.AddContent(115, "Month Selected: Jan 2022");
            }
            ));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(116, "\r\n    ");
            __builder2.OpenComponent<global::MudBlazor.MudGrid>(117);
            __builder2.AddAttribute(118, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudItem>(119);
                __builder3.AddComponentParameter(120, "xs", 6);
                __builder3.AddAttribute(121, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenElement(122, "div");
                    __builder4.AddAttribute(123, "style", " margin-top: 12px");
                    __builder4.OpenComponent<global::MudBlazor.MudTextField<string>>(124);
                    __builder4.AddComponentParameter(125, "Margin", global::MudBlazor.Margin.Dense);
                    // The search field receives a constant empty Value and no change callback.
                    // Typed text is therefore stored in no field and does not filter the tiles
                    // below.
                    __builder4.AddComponentParameter(126, "Value", string.Empty);
                    __builder4.AddComponentParameter(127, "Label", "Search");
                    __builder4.AddComponentParameter(128, "Variant", global::MudBlazor.Variant.Text);
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(129, "\r\n    ");
            __builder2.OpenComponent<global::MudBlazor.MudGrid>(130);
            __builder2.AddAttribute(131, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudItem>(132);
                __builder3.AddComponentParameter(133, "xs", _showItemDetail? 6: 12);
                __builder3.AddAttribute(134, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenElement(135, "div");
                    __builder4.AddAttribute(136, "style", "overflow: scroll; display: flex; justify-content: flex-start; flex-wrap: wrap;");
                    // Renders one tile per site. OnClickFileItem is a method group on this
                    // component, so after a click the framework re-renders the page and the
                    // toggled _showItemDetail takes effect. Every tile toggles the same flag, so
                    // clicking a second tile closes the detail column instead of switching it to
                    // that site.
                    foreach (var item in _fileItems)
                    {
                        __builder4.OpenElement(137, "div");
                        __builder4.AddAttribute(138, "onclick", new Action(OnClickFileItem));
                        // A tile with a DownloadUrl is yellowgreen, and a tile whose URL is null
                        // is lightgrey. GenerateRandomFileItems gives each site an even chance of
                        // either colour.
                        __builder4.AddAttribute(139, "style", " padding: 4px;  height: 28px; width: 100px; border-radius: 5px; background-color: " + (item.DownloadUrl != null ? "yellowgreen" : "lightgrey") + "; margin: 12px 5px; cursor: pointer");
                        __builder4.AddContent(140, item.SiteCode);
                        __builder4.CloseElement();
                    }
                    __builder4.CloseElement();
                }
                ));
                __builder3.CloseComponent();
                // The detail column shows fixed labels and does not depend on which tile was
                // clicked.
                if (_showItemDetail)
                {
                    __builder3.OpenComponent<global::MudBlazor.MudItem>(141);
                    __builder3.AddComponentParameter(142, "xs", 6);
                    __builder3.AddAttribute(143, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(144, "<div>SiteCode</div>\r\n                ");
                        __builder4.AddMarkupContent(145, "<div>Address</div>\r\n                ");
                        __builder4.AddMarkupContent(146, "<div>Download URL</div>");
                    }
                    ));
                    __builder3.CloseComponent();
                }
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(147, "\r\n\r\n");
        // Second file card: the same count line, search field and site tile grid as the first
        // card, without the month strip. Its detail column lists one label per month of 2022.
        __builder.OpenComponent<global::MudBlazor.MudPaper>(148);
        __builder.AddComponentParameter(149, "Class", "nem-data-card");
        __builder.AddComponentParameter(150, "Elevation", 0);
        __builder.AddComponentParameter(151, "Style", "height: 600px; margin: 12px 0");
        __builder.AddAttribute(152, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::BraroLio.Portal.Controls.AlsalioText>(153);
            __builder2.AddComponentParameter(154, "Typo", Typo.subtitle2);
            __builder2.AddComponentParameter(155, "FontWeight", TextFontWeight.Medium);
            __builder2.AddComponentParameter(156, "Style", "color: var(--mud-palette-text-secondary);");
            __builder2.AddAttribute(157, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.AddContent(158, "Existing files: 165/1312");
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(159, "\r\n    ");
            __builder2.OpenComponent<global::MudBlazor.MudGrid>(160);
            __builder2.AddAttribute(161, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudItem>(162);
                __builder3.AddComponentParameter(163, "xs", 6);
                __builder3.AddAttribute(164, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenElement(165, "div");
                    __builder4.AddAttribute(166, "style", " margin-top: 12px");
                    __builder4.OpenComponent<global::MudBlazor.MudTextField<string>>(167);
                    __builder4.AddComponentParameter(168, "Margin", global::MudBlazor.Margin.Dense);
                    __builder4.AddComponentParameter(169, "Value", string.Empty);
                    __builder4.AddComponentParameter(170, "Label", "Search");
                    __builder4.AddComponentParameter(171, "Variant", global::MudBlazor.Variant.Text);
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(172, "\r\n    ");
            __builder2.OpenComponent<global::MudBlazor.MudGrid>(173);
            __builder2.AddAttribute(174, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudItem>(175);
                __builder3.AddComponentParameter(176, "xs", _showItemDetail? 6: 12);
                __builder3.AddAttribute(177, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenElement(178, "div");
                    __builder4.AddAttribute(179, "style", "overflow: scroll; display: flex; justify-content: flex-start; flex-wrap: wrap;");
                    foreach (var item in _fileItems)
                    {
                        __builder4.OpenElement(180, "div");
                        __builder4.AddAttribute(181, "onclick", new Action(OnClickFileItem));
                        __builder4.AddAttribute(182, "style", " padding: 4px;  height: 28px; width: 100px; border-radius: 5px; background-color: " + (item.DownloadUrl != null ? "yellowgreen" : "lightgrey") + "; margin: 12px 5px; cursor: pointer");
                        __builder4.AddContent(183, item.SiteCode);
                        __builder4.CloseElement();
                    }
                    __builder4.CloseElement();
                }
                ));
                __builder3.CloseComponent();
                if (_showItemDetail)
                {
                    __builder3.OpenComponent<global::MudBlazor.MudItem>(184);
                    __builder3.AddComponentParameter(185, "xs", 6);
                    __builder3.AddAttribute(186, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(187, "<div>SiteCode</div>\r\n                ");
                        __builder4.AddMarkupContent(188, "<div>Address</div>\r\n                ");
                        // The month labels are fixed text for 2022, the same year that
                        // GenerateRandomMonthItems uses for the month tiles.
                        __builder4.AddMarkupContent(189, "<div>Jan 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(190, "<div>Feb 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(191, "<div>Mar 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(192, "<div>Apr 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(193, "<div>May 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(194, "<div>Jun 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(195, "<div>Jul 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(196, "<div>Aug 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(197, "<div>Sep 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(198, "<div>Oct 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(199, "<div>Nov 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(200, "<div>Dec 2022: Download URL</div>");
                    }
                    ));
                    __builder3.CloseComponent();
                }
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(201, "\r\n\r\n");
        // Third card with a 400px inline height. It packs five copies of the site list into 20px
        // squares with no text, so 30 to 49 sites produce 150 to 245 squares.
        __builder.OpenComponent<global::MudBlazor.MudPaper>(202);
        __builder.AddComponentParameter(203, "Class", "nem-data-card");
        __builder.AddComponentParameter(204, "Elevation", 0);
        __builder.AddComponentParameter(205, "Style", "height: 400px; margin: 12px 0");
        __builder.AddAttribute(206, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::BraroLio.Portal.Controls.AlsalioText>(207);
            __builder2.AddComponentParameter(208, "Typo", Typo.subtitle2);
            __builder2.AddComponentParameter(209, "FontWeight", TextFontWeight.Medium);
            __builder2.AddComponentParameter(210, "Style", "color: var(--mud-palette-text-secondary); margin: 12px 0");
            __builder2.AddAttribute(211, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.AddContent(212, "Existing files: 165/1312");
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(213, "\r\n    ");
            __builder2.OpenComponent<global::MudBlazor.MudGrid>(214);
            __builder2.AddAttribute(215, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudItem>(216);
                __builder3.AddComponentParameter(217, "xs", _showItemDetail? 6: 12);
                __builder3.AddAttribute(218, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenElement(219, "div");
                    __builder4.AddAttribute(220, "style", "overflow: scroll; display: flex; justify-content: flex-start; flex-wrap: wrap;");
                    // The five loops that follow differ only in their sequence numbers. Each one
                    // repeats the same squares, colour rule and click handler over the full
                    // _fileItems list.
                    foreach (var item in _fileItems)
                    {
                        __builder4.OpenElement(221, "div");
                        __builder4.AddAttribute(222, "onclick", new Action(OnClickFileItem));
                        // Each square uses the same colour rule as the larger tiles, and clicking
                        // it toggles the shared detail flag.
                        __builder4.AddAttribute(223, "style", " padding: 4px;  height: 20px; width: 20px; border-radius: 5px; background-color: " + (item.DownloadUrl != null ? "yellowgreen" : "lightgrey") + "; margin: 2px 2px; cursor: pointer");
                        __builder4.CloseElement();
                    }
                    foreach (var item in _fileItems)
                    {
                        __builder4.OpenElement(224, "div");
                        __builder4.AddAttribute(225, "onclick", new Action(OnClickFileItem));
                        __builder4.AddAttribute(226, "style", " padding: 4px;  height: 20px; width: 20px; border-radius: 5px; background-color: " + (item.DownloadUrl != null ? "yellowgreen" : "lightgrey") + "; margin: 2px 2px; cursor: pointer");
                        __builder4.CloseElement();
                    }
                    foreach (var item in _fileItems)
                    {
                        __builder4.OpenElement(227, "div");
                        __builder4.AddAttribute(228, "onclick", new Action(OnClickFileItem));
                        __builder4.AddAttribute(229, "style", " padding: 4px;  height: 20px; width: 20px; border-radius: 5px; background-color: " + (item.DownloadUrl != null ? "yellowgreen" : "lightgrey") + "; margin: 2px 2px; cursor: pointer");
                        __builder4.CloseElement();
                    }
                    foreach (var item in _fileItems)
                    {
                        __builder4.OpenElement(230, "div");
                        __builder4.AddAttribute(231, "onclick", new Action(OnClickFileItem));
                        __builder4.AddAttribute(232, "style", " padding: 4px;  height: 20px; width: 20px; border-radius: 5px; background-color: " + (item.DownloadUrl != null ? "yellowgreen" : "lightgrey") + "; margin: 2px 2px; cursor: pointer");
                        __builder4.CloseElement();
                    }
                    foreach (var item in _fileItems)
                    {
                        __builder4.OpenElement(233, "div");
                        __builder4.AddAttribute(234, "onclick", new Action(OnClickFileItem));
                        __builder4.AddAttribute(235, "style", " padding: 4px;  height: 20px; width: 20px; border-radius: 5px; background-color: " + (item.DownloadUrl != null ? "yellowgreen" : "lightgrey") + "; margin: 2px 2px; cursor: pointer");
                        __builder4.CloseElement();
                    }
                    __builder4.CloseElement();
                }
                ));
                __builder3.CloseComponent();
                if (_showItemDetail)
                {
                    __builder3.OpenComponent<global::MudBlazor.MudItem>(236);
                    __builder3.AddComponentParameter(237, "xs", 6);
                    __builder3.AddAttribute(238, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(239, "<div>SiteCode</div>\r\n                ");
                        __builder4.AddMarkupContent(240, "<div>Address</div>\r\n                ");
                        __builder4.AddMarkupContent(241, "<div>Jan 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(242, "<div>Feb 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(243, "<div>Mar 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(244, "<div>Apr 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(245, "<div>May 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(246, "<div>Jun 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(247, "<div>Jul 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(248, "<div>Aug 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(249, "<div>Sep 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(250, "<div>Oct 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(251, "<div>Nov 2022: Download URL</div>\r\n                ");
                        __builder4.AddMarkupContent(252, "<div>Dec 2022: Download URL</div>");
                    }
                    ));
                    __builder3.CloseComponent();
                }
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
        // Closes the outer div opened at the start of the method, so the style block below sits
        // outside it.
        __builder.CloseElement();
        __builder.AddMarkupContent(253, "\r\n\r\n");
        // Page CSS for the nem-data classes, emitted as plain markup on every render. It is an
        // ordinary style element, so its rules apply across the whole document and not only inside
        // this component. The inline card heights above override the 140px card height set here.
        __builder.AddMarkupContent(254, "<style>\r\n    .nem-data-category-container{\r\n        margin:20px 0;\r\n    }\r\n    .nem-data-card{\r\n        position: relative;\r\n        background-color: var(--mud-palette-background-grey);\r\n        padding: 12px;\r\n        height: 140px;\r\n        overflow: hidden;\r\n    }\r\n    /*.nem-data-card:hover{*/\r\n    /*    box-shadow: var(--mud-elevation-1);*/\r\n    /*}*/\r\n    .nem-data-content-container{\r\n        height:100%; \r\n        width: 100%;\r\n    }\r\n    .nem-data-title{\r\n        display: flex;\r\n        margin-bottom: 8px\r\n    }\r\n    .nem-data-title-icon{\r\n        color: var(--mud-palette-text-secondary); \r\n        margin-right: 10px\r\n    }\r\n    .nem-data-info-container{\r\n        display: flex; \r\n        justify-content: space-between\r\n    }\r\n    .nem-data-lottie-container{\r\n        width: 100px; \r\n        height: 100px;\r\n        position: relative;\r\n    }\r\n    .nem-data-side-bar {\r\n        height:100%;\r\n        overflow-y:scroll;\r\n        overflow-x:hidden; \r\n        padding-right:12px\r\n     }\r\n</style>");
    }

    /// <summary>
    /// Regenerates all random data whenever parameters are set, which ComponentBase does before the
    /// first render, so _fileItems is assigned before BuildRenderTree first runs. Re-renders caused
    /// by tile clicks or switches do not pass through here, so the data stays the same between
    /// them.
    /// </summary>
    protected override void OnParametersSet()
    {
        GenerateRandomData();
        base.OnParametersSet();
    }

    /// <summary>
    /// Builds a fresh list of 30 to 49 sites, because Random.Next excludes its upper bound of 50.
    /// Entry i gets SiteCode "Site" and Address "Address" followed by i + 1, so the third entry is
    /// Site3.
    /// </summary>
    private void GenerateRandomFileItems()
    {
        _fileItems = new List<NEMFileItemsViewModel>();
        // A parameterless Random receives its own seed, so each call produces a different count
        // and a different URL pattern.
        Random random = new Random();
        var rdNum = random.Next(30, 50);
        for (int i = 0; i < rdNum; i++)
        {
            // Next(0, 2) returns 0 or 1. A result of 0 leaves the URL null, and the grids paint
            // that site lightgrey.
            var randomUrl = random.Next(0, 2) == 0 ? null : $"http://example.com/file{i + 1}";

            _fileItems.Add(new NEMFileItemsViewModel
            {
                SiteCode = "Site" + (i + 1).ToString(),
                Address = "Address" + (i + 1).ToString(),
                DownloadUrl = randomUrl
            });
        }
    }

    /// <summary>
    /// Builds twelve month entries for 2022 in calendar order. Each entry has random counts and a
    /// colour derived from their ratio.
    /// </summary>
    private void GenerateRandomMonthItems()
    {
        _monthItems = new List<NEMMonthItemsViewModel>();

        Random random = new Random();
        int year = 2022; 

        for (int month = 1; month <= 12; month++)
        {
            // GetAbbreviatedMonthName follows the current culture, so under an English culture
            // month 1 becomes "Jan 2022", and other cultures give their own abbreviations. The
            // fixed "Jan 2022" caption and the detail labels do not follow the culture.
            string monthName = $"{System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(month)} {year}";

            // totalFiles ranges from 20 to 49, so the ratio below never divides by zero.
            // existingFiles ranges from 0 to totalFiles - 1, so no month is ever shown as
            // complete: with a total of 30, the most is 29/30.
            int totalFiles = random.Next(20, 50);
            int existingFiles = random.Next(0, totalFiles);

            // The cast to double is needed to get a fractional ratio. Integer division would give
            // 0 for every month because existingFiles is always below totalFiles, and every tile
            // would get the same colour.
            double ratio = existingFiles / (double)totalFiles;
            string color = CalculateColor(ratio);

            _monthItems.Add(new NEMMonthItemsViewModel
            {
                Month = monthName,
                TotalFiles = totalFiles,
                ExistingFiles = existingFiles,
                Color = color
            });
        }
    }
    
    /// <summary>
    /// Maps a ratio onto a colour that keeps green at 200 and lowers red and blue together. A ratio
    /// of 0 gives rgb(210, 200, 210), 0.5 gives rgb(105, 200, 105), and 1 gives rgb(0, 200, 0). The
    /// int cast truncates, so 48/49 = 0.9796 gives 210 - 205.7 = 4.28, which becomes 4. No clamping
    /// is applied, so the caller must keep the ratio between 0 and 1.
    /// </summary>
    private string CalculateColor(double ratio)
    {
        int red = (int)(210 - ratio * 210); 
        int blue = (int)(210 - ratio * 210);  
        return $"rgb({red}, 200, {blue})";
    }

    /// <summary>
    /// Rebuilds both lists. Neither generator reads the other's output, so the order of the two
    /// calls carries no requirement.
    /// </summary>
    private void GenerateRandomData()
    {
        GenerateRandomFileItems();
        GenerateRandomMonthItems();
    }

    /// <summary>
    /// Flips the shared detail flag whichever tile was clicked, since it takes no item argument.
    /// The re-render that shows the change is triggered by the framework after the click event, not
    /// by a call inside this method.
    /// </summary>
    private void OnClickFileItem()
    {
        _showItemDetail = !_showItemDetail;
    }
}
