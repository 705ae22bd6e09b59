/*
 * Renders a three-tab dialog where the user edits a DataViewQuery supplied by the caller: a data
 * source and name, then account, then series and value. Every input writes straight into that
 * Query object, so the caller sees the edits on its own instance, and Done or Finish returns only
 * Ok(true). The chosen data source is held as a reference into a fixed in-memory catalog. It is
 * matched from Query.DataSource by name at initialization and written back as its Name when the
 * user picks one. One integer field tracks the active tab; the tab strip and the Next buttons both
 * update it. The series and value fields suggest entries from two fixed lists, filtered
 * case-insensitively.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Collections.Generic;
using System.Linq;
using BraroLio.Portal.Client.Service.Implementations;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Controls.DataService;

public class DataServiceConfiguratorDialog : ComponentBase
{
    /// <summary>
    /// The whole tree is built in code with constant sequence numbers, which Blazor's diff uses to
    /// match frames between renders. Each number must stay tied to its source position, so
    /// inserting a frame means picking an unused number instead of renumbering. The root MudDialog
    /// receives two fragments, DialogContent for the tabs and DialogActions for the Done button.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "Style", "min-width:1000px; max-width:1000px; min-height:800px;");
        builder.AddComponentParameter(2, "ContentStyle", "padding:0");
        // Zero content padding lets the outlined tab strip reach the dialog edges; each panel adds
        // its own padding through its paper's class.
        builder.AddAttribute(3, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTabs>(4);
            // KeepPanelsAlive keeps every panel's components in place while the user switches
            // tabs, so typed text and autocomplete state survive moving back and forth.
            content.AddComponentParameter(5, "KeepPanelsAlive", true);
            content.AddComponentParameter(6, "Outlined", true);
            content.AddComponentParameter(7, "Border", true);
            // Two-way binding of the active tab: a click on a header stores the index in
            // _currentTab, and a change made by MoveToNextTab reaches the tabs on the next render.
            // That render follows automatically because each EventCallback is created with this
            // component as receiver.
            content.AddComponentParameter(8, "ActivePanelIndex", _currentTab);
            content.AddComponentParameter(9, "ActivePanelIndexChanged", EventCallback.Factory.Create<int>(this, value => _currentTab = value));
            content.AddAttribute(10, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<MudTabPanel>(11);
                tabs.AddComponentParameter(12, "Text", "Data Sources");
                tabs.AddAttribute(13, "ChildContent", (RenderFragment)(panel =>
                {
                    panel.OpenComponent<MudPaper>(14);
                    panel.AddComponentParameter(15, "Class", "mt-2 pa-3");
                    panel.AddComponentParameter(16, "Elevation", 0);
                    panel.AddComponentParameter(17, "MinHeight", "700px");
                    panel.AddComponentParameter(18, "Width", "100%");
                    panel.AddAttribute(19, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.OpenComponent<MudStack>(20);
                        paper.AddComponentParameter(21, "Row", false);
                        paper.AddAttribute(22, "ChildContent", (RenderFragment)(stack =>
                        {
                            stack.OpenComponent<MudTextField<string>>(23);
                            stack.AddComponentParameter(24, "ShrinkLabel", true);
                            stack.AddComponentParameter(25, "Label", "Query Name");
                            stack.AddComponentParameter(26, "Variant", Variant.Outlined);
                            stack.AddComponentParameter(27, "HelperText", "Enter a unique query name - the name must be 1-50 characters and only contain numbers or letters ");
                            stack.AddComponentParameter(28, "Required", true);
                            stack.AddComponentParameter(29, "Immediate", true);
                            stack.AddComponentParameter(30, "MaxLength", 50);
                            stack.AddComponentParameter(31, "Margin", Margin.Dense);
                            // The field reads and writes Query.Name directly, with no copy, so a
                            // keystroke changes the caller's object at once; Immediate makes that
                            // happen on each input, not only on blur.
                            stack.AddComponentParameter(32, "Value", Query.Name);
                            stack.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Query.Name = value));
                            stack.CloseComponent();

                            // The select's items are the catalog objects themselves, so the
                            // current value must be one of those same instances to show as
                            // selected. OnInitialized therefore looks the entry up in the catalog
                            // rather than building a new one.
                            stack.OpenComponent<MudSelect<ClientDataSourceInfo>>(35);
                            stack.AddComponentParameter(36, "Label", "Data Source");
                            stack.AddComponentParameter(37, "Value", _selectedDataSource);
                            stack.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<ClientDataSourceInfo>(this, OnDataSourceSelected));
                            stack.AddComponentParameter(39, "ToStringFunc", SelectDataSourceConverter);
                            stack.AddComponentParameter(40, "Variant", Variant.Outlined);
                            stack.AddComponentParameter(41, "Required", true);
                            stack.AddComponentParameter(42, "Margin", Margin.Dense);
                            stack.AddAttribute(43, "ChildContent", (RenderFragment)(items =>
                            {
                                // One item per catalog entry, showing its Title; the same sequence
                                // numbers repeat for each iteration, as they must for frames
                                // produced inside a loop.
                                foreach (var item in _availableDataSources)
                                {
                                    items.OpenComponent<MudSelectItem<ClientDataSourceInfo>>(44);
                                    items.AddComponentParameter(45, "Value", item);
                                    items.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, item.Title)));
                                    items.CloseComponent();
                                }
                            }));
                            stack.CloseComponent();

                            // The description area appears only once a source has been chosen or
                            // matched from Query.DataSource at startup.
                            if (IsDataSourceSelected)
                            {
                                stack.OpenComponent<MudPaper>(48);
                                stack.AddComponentParameter(49, "Class", "mt-2 ");
                                stack.AddComponentParameter(50, "Outlined", false);
                                stack.AddComponentParameter(51, "Square", false);
                                stack.AddComponentParameter(52, "Elevation", 0);
                                stack.AddAttribute(53, "ChildContent", (RenderFragment)(info =>
                                {
                                    // An entry without an icon skips this block and shows only its
                                    // description; in the catalog below, the Billing and Site
                                    // Summary entry has no Icon.
                                    if (!string.IsNullOrWhiteSpace(_selectedDataSource?.Icon))
                                    {
                                        // IsImageIcon picks an image tag with the icon as its
                                        // source; otherwise the string goes to MudIcon as an icon
                                        // value. Both float left so the description text wraps
                                        // around them.
                                        if (_selectedDataSource.IsImageIcon)
                                        {
                                            info.OpenComponent<MudImage>(54);
                                            info.AddComponentParameter(55, "src", _selectedDataSource.Icon);
                                            info.AddComponentParameter(56, "style", "float:left; margin-right:12px; margin-bottom:12px;");
                                            info.CloseComponent();
                                        }
                                        else if (!string.IsNullOrWhiteSpace(_selectedDataSource.Icon))
                                        {
                                            info.OpenComponent<MudIcon>(57);
                                            info.AddComponentParameter(58, "Icon", _selectedDataSource.Icon);
                                            info.AddComponentParameter(59, "Size", Size.Large);
                                            info.AddComponentParameter(60, "style", "float:left; margin-right:12px; margin-bottom:12px;");
                                            info.CloseComponent();
                                        }
                                    }

                                    // When the description is flagged as HTML it is inserted as
                                    // raw markup through MarkupString, and the early return skips
                                    // the plain-text block below, so the description is never
                                    // shown twice.
                                    if (_selectedDataSource?.IsHtmlDescription ?? false)
                                    {
                                        info.OpenElement(61, "div");
                                        info.AddAttribute(62, "Style", "font-size:x-small");
                                        info.AddContent(63, (MarkupString)_selectedDataSource.Description);
                                        info.CloseElement();
                                        return;
                                    }

                                    // Plain descriptions are shown as body text.
                                    info.OpenComponent<AlsalioText>(64);
                                    info.AddComponentParameter(65, "Typo", Typo.body2);
                                    info.AddAttribute(66, "ChildContent", (RenderFragment)(text => text.AddContent(67, _selectedDataSource?.Description)));
                                    info.CloseComponent();
                                }));
                                stack.CloseComponent();
                            }
                        }));
                        paper.CloseComponent();

                        // The Next button on the first tab shows only for queries whose Status is
                        // not New; for a new query the user moves on by clicking the tab header.
                        if (Query.Status != DataViewQueryStatus.New)
                        {
                            paper.OpenElement(68, "div");
                            paper.AddAttribute(69, "style", "display: flex; justify-content: flex-end; margin-top: 10px");
                            paper.OpenComponent<MudButton>(70);
                            paper.AddComponentParameter(71, "Variant", Variant.Text);
                            paper.AddComponentParameter(72, "Color", Color.Primary);
                            // EndIcon takes SVG path markup as a string, drawn after the button
                            // text.
                            paper.AddComponentParameter(73, "EndIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4l-1.41 1.41L16.17 11H4v2h12.17l-5.58 5.59L12 20l8-8z\"/>");
                            paper.AddComponentParameter(74, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, MoveToNextTab));
                            paper.AddAttribute(75, "ChildContent", (RenderFragment)(text => text.AddContent(76, "Next")));
                            paper.CloseComponent();
                            paper.CloseElement();
                        }
                    }));
                    panel.CloseComponent();
                }));
                tabs.CloseComponent();

                tabs.OpenComponent<MudTabPanel>(78);
                tabs.AddComponentParameter(79, "Text", "Criteria");
                // Disabled is a constant false, so this tab can be opened whether or not a data
                // source has been chosen.
                tabs.AddComponentParameter(80, "Disabled", false);
                tabs.AddAttribute(81, "ChildContent", (RenderFragment)(panel =>
                {
                    panel.OpenComponent<MudPaper>(82);
                    panel.AddComponentParameter(83, "Class", "mt-2 pa-3");
                    panel.AddComponentParameter(84, "Elevation", 0);
                    panel.AddComponentParameter(85, "MinHeight", "700px");
                    panel.AddComponentParameter(86, "Width", "100%");
                    panel.AddAttribute(87, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.OpenComponent<MudStack>(88);
                        paper.AddComponentParameter(89, "Row", false);
                        paper.AddAttribute(90, "ChildContent", (RenderFragment)(stack =>
                        {
                            stack.OpenComponent<MudTextField<string>>(91);
                            stack.AddComponentParameter(92, "ShrinkLabel", true);
                            stack.AddComponentParameter(93, "Label", "Account");
                            stack.AddComponentParameter(94, "Variant", Variant.Outlined);
                            stack.AddComponentParameter(95, "HelperText", "Enter query account");
                            stack.AddComponentParameter(96, "Required", true);
                            stack.AddComponentParameter(97, "Immediate", true);
                            stack.AddComponentParameter(98, "MaxLength", 50);
                            stack.AddComponentParameter(99, "Margin", Margin.Dense);
                            // Account is bound to Query.Account the same way as the name field,
                            // with the same 50-character limit.
                            stack.AddComponentParameter(100, "Value", Query.Account);
                            stack.AddComponentParameter(101, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Query.Account = value));
                            stack.CloseComponent();

                            // Interval and date range are shown read-only from their Text
                            // properties; both objects must be non-null when this panel renders,
                            // since they are read without a null check.
                            stack.OpenComponent<AlsalioText>(103);
                            stack.AddAttribute(104, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(105, "Interval: ");
                                text.AddContent(106, Query.Interval.Text);
                            }));
                            stack.CloseComponent();

                            stack.OpenComponent<AlsalioText>(108);
                            stack.AddAttribute(109, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(110, "DateRange: ");
                                text.AddContent(111, Query.DateRange.Text);
                            }));
                            stack.CloseComponent();
                        }));
                        paper.CloseComponent();

                        paper.OpenElement(113, "div");
                        paper.AddAttribute(114, "style", "display: flex; justify-content: flex-end");
                        paper.OpenComponent<MudButton>(115);
                        paper.AddComponentParameter(116, "Variant", Variant.Text);
                        paper.AddComponentParameter(117, "Color", Color.Primary);
                        paper.AddComponentParameter(118, "EndIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4l-1.41 1.41L16.17 11H4v2h12.17l-5.58 5.59L12 20l8-8z\"/>");
                        paper.AddComponentParameter(119, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, MoveToNextTab));
                        paper.AddAttribute(120, "ChildContent", (RenderFragment)(text => text.AddContent(121, "Next")));
                        paper.CloseComponent();
                        paper.CloseElement();
                    }));
                    panel.CloseComponent();
                }));
                tabs.CloseComponent();

                tabs.OpenComponent<MudTabPanel>(123);
                tabs.AddComponentParameter(124, "Text", "Values");
                tabs.AddComponentParameter(125, "Disabled", false);
                tabs.AddAttribute(126, "ChildContent", (RenderFragment)(panel =>
                {
                    panel.OpenComponent<MudPaper>(127);
                    panel.AddComponentParameter(128, "Class", "mt-2 pa-3");
                    panel.AddComponentParameter(129, "Elevation", 0);
                    panel.AddComponentParameter(130, "MinHeight", "700px");
                    panel.AddComponentParameter(131, "Width", "100%");
                    panel.AddAttribute(132, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.OpenComponent<MudStack>(133);
                        paper.AddComponentParameter(134, "Row", false);
                        paper.AddAttribute(135, "ChildContent", (RenderFragment)(stack =>
                        {
                            stack.OpenComponent<MudAutocomplete<string>>(136);
                            stack.AddComponentParameter(137, "Label", "Series");
                            // The autocomplete's cancellation token is dropped and the typed text
                            // goes to SearchSeries. ResetValueOnEmptyText clears Query.Series when
                            // the box is emptied. CoerceText and CoerceValue keep text and value
                            // in step, so typed text that matches no suggestion can still end up
                            // in Query.Series.
                            stack.AddComponentParameter(138, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<string>>>((text, token) => SearchSeries(text)));
                            stack.AddComponentParameter(139, "Variant", Variant.Outlined);
                            stack.AddComponentParameter(140, "Margin", Margin.Dense);
                            stack.AddComponentParameter(141, "HelperText", "Enter query series");
                            stack.AddComponentParameter(142, "ResetValueOnEmptyText", true);
                            stack.AddComponentParameter(143, "CoerceText", true);
                            stack.AddComponentParameter(144, "CoerceValue", true);
                            stack.AddComponentParameter(145, "Value", Query.Series);
                            stack.AddComponentParameter(146, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Query.Series = value));
                            stack.CloseComponent();

                            stack.OpenComponent<MudAutocomplete<string>>(148);
                            stack.AddComponentParameter(149, "Label", "Value");
                            // Same setup as the series field, drawing suggestions from the value
                            // list; Query.Values holds one string chosen here, not a collection.
                            stack.AddComponentParameter(150, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<string>>>((text, token) => SearchValues(text)));
                            stack.AddComponentParameter(151, "Variant", Variant.Outlined);
                            stack.AddComponentParameter(152, "Margin", Margin.Dense);
                            stack.AddComponentParameter(153, "HelperText", "Enter query value");
                            stack.AddComponentParameter(154, "ResetValueOnEmptyText", true);
                            stack.AddComponentParameter(155, "CoerceText", true);
                            stack.AddComponentParameter(156, "CoerceValue", true);
                            stack.AddComponentParameter(157, "Value", Query.Values);
                            stack.AddComponentParameter(158, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Query.Values = value));
                            stack.CloseComponent();
                        }));
                        paper.CloseComponent();

                        paper.OpenElement(160, "div");
                        paper.AddAttribute(161, "style", "display: flex; justify-content: flex-end");
                        paper.OpenComponent<MudButton>(162);
                        paper.AddComponentParameter(163, "Variant", Variant.Text);
                        paper.AddComponentParameter(164, "Color", Color.Primary);
                        // Finish calls the same Submit as the Done action, so both close the
                        // dialog with an identical result.
                        paper.AddComponentParameter(165, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                        paper.AddAttribute(166, "ChildContent", (RenderFragment)(text => text.AddContent(167, "Finish")));
                        paper.CloseComponent();
                        paper.CloseElement();
                    }));
                    panel.CloseComponent();
                }));
                tabs.CloseComponent();
            }));
            content.CloseComponent();
        }));
        // Done sits in the dialog's action bar and can be used from any tab, closing with the same
        // result as Finish.
        builder.AddAttribute(168, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(169);
            actions.AddComponentParameter(170, "Color", Color.Primary);
            actions.AddComponentParameter(171, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(172, "ChildContent", (RenderFragment)(text => text.AddContent(173, "Done")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Index of the active tab: 0 is Data Sources, 1 Criteria, 2 Values.
    /// </summary>
    private int _currentTab = 0;

    /// <summary>
    /// Supplied as a cascading value when this component is shown through the MudBlazor dialog
    /// service; Cancel and Submit call it, so outside a dialog it is null and both would throw.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
    /// <summary>
    /// EditorRequired only produces a tooling warning when the parameter is omitted. Rendering
    /// reads Query.Name and other members without checks, so a non-null Query must always be
    /// passed.
    /// </summary>
    [Parameter][EditorRequired] public DataViewQuery Query { get; set; }

    /// <summary>
    /// Fixed suggestion list for the Value field; SearchValues filters it by case-insensitive
    /// substring.
    /// </summary>
    private readonly List<string> _values = new()
    {
        "ReadType",
        "MeterType",
        "ReadQuality",
        "Consumption (E)",
        "Generation (B)",
        "Net",
        "Capacity",
        "RecordedCapacity",
        "BilledCapacity",
        "Meters",
        "BilledAvgDailyPeak",
        "BilledAvgDailyShoulder",
        "BilledAvgDailyOffPeak",
        "BilledAvgDailyGeneration",
        "BilledAvgDailyControlledLoad",
        "BilledAvgDailyUsage",
        "BilledActualDemandKw",
        "BilledActualDemandKVA",
        "BilledDayKw",
        "Invoice",
        "InvoiceDollars",
        "InvoiceTotal",
        "InvoiceFromDate",
        "InvoiceRetailDollars",
        "InvoiceNetworkDollars",
        "InvoiceOtherDollars",
        "BilledDayNetKwh",
        "CO2Emission",
        "FRMP",
        "LNSP",
        "MDP",
        "SiteActive",
        "Tariff"
    };
    /// <summary>
    /// Fixed suggestion list for the Series field; for example, typing "meter" in SearchSeries
    /// leaves MeterType, Meter and MeterRegister.
    /// </summary>
    private readonly List<string> _series = new()
    {
        "Quality",
        "Tou",
        "MeterType",
        "SiteCode",
        "SiteAccount",
        "Channel",
        "ChannelNumber",
        "Meter",
        "MeterRegister",
        "Tariff"
    };

    /// <summary>
    /// Drives whether the description area renders; it becomes true once OnInitialized finds a
    /// match or the user picks a source.
    /// </summary>
    private bool IsDataSourceSelected => _selectedDataSource != null;
    /// <summary>
    /// Null or empty input returns the full list. Otherwise the result is a lazy filter: "bill"
    /// yields the six entries starting with "Billed", from BilledCapacity through BilledDayNetKwh.
    /// The short delay makes each call finish asynchronously before the filter is returned.
    /// </summary>
    private async Task<IEnumerable<string>> SearchValues(string? value)
    {
        await Task.Delay(5);
        if (!string.IsNullOrEmpty(value))
            return _values.Where(x => x.Contains(value, StringComparison.InvariantCultureIgnoreCase));
        return _values;
    }
    /// <summary>
    /// Same filtering as SearchValues, applied to the series list.
    /// </summary>
    private async Task<IEnumerable<string>> SearchSeries(string? value)
    {
        await Task.Delay(5);
        if (!string.IsNullOrEmpty(value))
            return _series.Where(x => x.Contains(value, StringComparison.InvariantCultureIgnoreCase));
        return _series;
    }

    /// <summary>
    /// Null until a source is chosen or matched; while null the select shows its empty value and
    /// the description area is hidden.
    /// </summary>
    private ClientDataSourceInfo _selectedDataSource = null;
    /// <summary>
    /// Catalog of selectable sources, built per component instance. Name is the key stored in
    /// Query.DataSource and matched at initialization, Title is the label shown in the select, and
    /// Description and Icon fill the info area.
    /// </summary>
    readonly List<ClientDataSourceInfo> _availableDataSources = new()
        {
            new()
            {
                Name = "IntervalMeterData", Title="Billing Meter Data" , Description = "This datasource connects directly to the billing system for the most current reads. The service will take longer to get data for large aggregated accounts and customers that contain over 100 sites - for these consider using the portal data service which is pre-aggregated. Ths service will provide access to consumption / generation , demand , demand (KVA) , power factor values. You can also get site counts.  Data can be returned with quality , site name, account name, meter, meter type ",
                Icon ="https://assets.example/portal/logo/MeterData.png"
            },
            new()
            {
                Name = "SettlementData", Title="Settlement Data", Description = "Access to Wholesale market settlement data",
                Icon ="https://assets.example/portal/logo/settlementData.png"
            },
            new()
            {
                Name = "SiteAttributes",Title="Billing and Site Summary" ,
                Description = "<div><p>Site and Account Billing Information attributes such as tariff, capacity, MDP, along with with billing figures such as total billed, network dollars billed etc.<br/><b>This data source will provide a summary at the day and monthly level - it does not provide sub-day data</b> <br/>Data is sourced directly from the billing system and will be fast in general to receive data <br/>see <a target=_blank href='http://www.google.com'>help page</a> from more information.  </p></div> "
            },
            new()
            {
                Name = "LifeSupport", Title="Life Support",
                Icon ="https://assets.example/portal/logo/LifeSupport.png",
                Description = "Life Support provides the input to the life support report"
            }
        };
    /// <summary>
    /// Runs once, before the first render, so a Query replaced later by the parent is not matched
    /// again. The match ignores case, so a stored "settlementdata" selects the Settlement Data
    /// entry. A name not in the catalog leaves the selection null while Query.DataSource keeps the
    /// unmatched string.
    /// </summary>
    protected override void OnInitialized()
    {
        if (Query?.DataSource != null)
        {
            _selectedDataSource = _availableDataSources.FirstOrDefault(ds => string.Equals(ds.Name, Query.DataSource, StringComparison.InvariantCultureIgnoreCase));
        }
        base.OnInitialized();
    }

    /// <summary>
    /// Stores the catalog entry for rendering and copies its Name into the caller's query. The
    /// value comes from a catalog item, and its Name is read without a null check.
    /// </summary>
    private void OnDataSourceSelected(ClientDataSourceInfo ds)
    {
        _selectedDataSource = ds;
        Query.DataSource = ds.Name;
        StateHasChanged();
    }

    /// <summary>
    /// Advances the index bound to the tabs; the new panel appears on the render that follows the
    /// click callback.
    /// </summary>
    private void MoveToNextTab()
    {
        if (_currentTab < 3)
        {
            _currentTab++;
        }
    }

    /// <summary>
    /// Steps the index back by one and stops at the first tab.
    /// </summary>
    private void MoveToPrevTab()
    {
        if (_currentTab > 0)
        {
            _currentTab--;
        }
    }

    private Func<ClientDataSourceInfo, string> SelectDataSourceConverter
    {
        get
        {
            // The select also calls this for its empty value, so a null item gives a null title
            // when nothing is selected yet.
            return ds =>
            {
                return ds?.Title;
            };
        }
    }
    /// <summary>
    /// Closes the dialog as canceled. Edits already typed stay on the Query object, because the
    /// inputs write into it directly.
    /// </summary>
    void Cancel() => MudDialog.Cancel();

    /// <summary>
    /// The dialog result carries only true. A caller reads the chosen values from the same
    /// DataViewQuery instance it passed in as Query.
    /// </summary>
    void Submit() => MudDialog.Close(DialogResult.Ok(true));

    [Inject]
    private IDialogService DialogService { get; set; }
}
