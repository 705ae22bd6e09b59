/*
 * Shows the details of one invoice for an organisation, with the page built in C# through
 * RenderTreeBuilder rather than Razor markup. Each time the route parameters are set, the page
 * creates a service for the org and loads the invoice summary. From that summary it derives the
 * dispute list, the remittance detail, a sorted timeline and a map from line ids to display ids,
 * and it caches the dispute codes once fetched. The render methods only read these fields and lay
 * them out as tabs inside a permission-checked wrapper. Dispute dialogs opened from the line-item
 * grid call back into the page, which reloads the summary and rebuilds the disputes and the
 * timeline.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Linq;
using BraroLio.Taldaza.FrontEnd.Helpers;
using BraroLio.Taldaza.FrontEnd.Pages.InvoiceDetailsPageComponents;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Interfaces;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.Helpers;
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.FrontEnd.Pages;

/// <summary>
/// Two routes share this component, and only the second supplies TabName. Blazor reuses the
/// component instance when only a route parameter changes, so switching tabs by URL sets the
/// parameters again and reruns the full load.
/// </summary>
[Route("/Org/{OrgCode}/Taldaza/InvoiceDetails/{InvoiceNumber}")]
[Route("/Org/{OrgCode}/Taldaza/InvoiceDetails/{InvoiceNumber}/{TabName}")]
public class TaldazaInvoiceDetailsPage : ComponentBase
{
    /// <summary>
    /// Inline SVG markup, passed as the Icon of the per-file button in the Files tab.
    /// </summary>
    private const string DownloadIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M5,20h14v-2H5V20z M19,9h-4V3H9v6H5l7,7L19,9z\"/></g>";
    /// <summary>
    /// Inline SVG markup, passed as the Icon of the link button shown on the QNTY check-list row.
    /// </summary>
    private const string OpenLinkIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><polygon points=\"6,6 6,8 14.59,8 5,17.59 6.41,19 16,9.41 16,18 18,18 18,6\"/></g>";

    [Inject] private IDialogService Dialog { get; set; } = null!;
    /// <summary>
    /// Called once per load to build a service bound to the current OrgCode.
    /// </summary>
    [Inject] private ITaldazaServiceFactory TaldazaServiceFactory { get; set; } = null!;

    [Parameter] public string OrgCode { get; set; } = String.Empty;
    [Parameter] public string InvoiceNumber { get; set; } = String.Empty;
    // This is used for 2 of the routes which are existing
    // Keeping it flexible to support other pages with the same route
    [Parameter] public string TabName { get; set; } = null!;

    /// <summary>
    /// Set at the start of each load, before the fetch, so a failed fetch still leaves a title
    /// naming the requested invoice.
    /// </summary>
    private string _title = null!;

    /// <summary>
    /// Kept so that Refresh can reuse the org's service without going back to the factory.
    /// </summary>
    private ITaldazaService _taldazaService = null!;
    /// <summary>
    /// Starts as an empty DTO so the render code has an object before the first load finishes. Each
    /// successful load or Refresh replaces it.
    /// </summary>
    private InvoiceSummaryDataDto _invoiceSummaryDataDto = new InvoiceSummaryDataDto();
    private List<TaldazaFileItemDto> _relatedFiles = new List<TaldazaFileItemDto>();
    private List<InvoiceCheckListItemDto> _checkListItems = new List<InvoiceCheckListItemDto>();
    private List<DisputeDetailItemDto> _invoiceDisputes = new List<DisputeDetailItemDto>();
    /// <summary>
    /// Null when the summary has no remittance details. RenderRemittanceTab branches on it, and
    /// RenderRemittanceTable dereferences it without a check, so that table must only be reached
    /// through the non-null branch.
    /// </summary>
    private RemittanceDetailItemDto _remittanceDetail;
    private List<TimelineModel> _timeLine = new List<TimelineModel>();
    /// <summary>
    /// Non-blank only after a failed load. RenderPage shows it in the header alert and hides the
    /// alert while it is blank or whitespace.
    /// </summary>
    string _pageLoadError = String.Empty;
    /// <summary>
    /// Maps InvoiceLineId to the LineIdentifier users see. It feeds the dialog titles and is passed
    /// into DisputeDialog. Entries are only ever added, never removed or overwritten.
    /// </summary>
    private Dictionary<int, string> _lineItemDisplayIdMap = new Dictionary<int, string>();
    /// <summary>
    /// The page URL without a tab segment, rebuilt on each parameter set and handed to the tab set.
    /// </summary>
    private string _tabPageUrl = String.Empty;

    // List of dispute codes
    private List<DisputeCodeItemDto> _disputeCodes = new List<DisputeCodeItemDto>();

    /// <summary>
    /// Runs on first render and again whenever parameters change, and it clears any earlier error
    /// first. Any exception from the load is caught and becomes the header message. The page still
    /// renders, with each field left as it was when the load stopped.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        try
        {
            _tabPageUrl = "/Org/" + @OrgCode + "/Taldaza/InvoiceDetails/" + @InvoiceNumber;
            _pageLoadError = String.Empty;
            await LoadInvoiceData();
        }
        catch (Exception e)
        {
            this._pageLoadError = ExceptionHelpers.GetExceptionMessage(e); // Display the exception in an alert box
        }
    }

    /// <summary>
    /// The order matters. The summary must be stored in _invoiceSummaryDataDto before
    /// GenerateTimeline runs, because that method reads the field for remittance and file lookups.
    /// </summary>
    private async Task LoadInvoiceData()
    {
        _title = "Invoice " + InvoiceNumber;

        // A new service is created on every load, so a change of OrgCode is picked up on the next
        // parameter set.
        _taldazaService = TaldazaServiceFactory.CreateService(OrgCode);

        // An invoice the service does not answer (null) fails the load, so the tabs keep a summary to render.
        _invoiceSummaryDataDto = await _taldazaService.InvoiceSummary[InvoiceNumber].DataAsync() ?? throw new Exception("Invoice " + InvoiceNumber + " was not found");

        // Flattens the disputes of every line item into one list for the Disputes tab.
        _invoiceDisputes = ExtractDisputeDetails(_invoiceSummaryDataDto);

        // These two lists are taken from the summary as they are; Refresh never reassigns them.
        _relatedFiles = _invoiceSummaryDataDto.RelatedFiles;
        _checkListItems = _invoiceSummaryDataDto.CheckListItems;

        // Only the first remittance detail is shown. If the list is empty, the field is cleared so
        // the tab shows that no remittance was issued.
        if(_invoiceSummaryDataDto.RemittanceDetails.Count > 0)
        {
            // Takes index 0 whatever its status. GenerateTimeline instead picks the first entry
            // that is not Deleted, so the tab and the timeline can show different entries.
            _remittanceDetail = _invoiceSummaryDataDto.RemittanceDetails[0];
        }
        else
        {
            _remittanceDetail = null;
        }
        
        // Codes are fetched only while the cached list is empty, so a non-empty list fetched once
        // is reused by every later load. An empty reply leaves the list empty, and the fetch
        // repeats on the next load.
        if (!_disputeCodes.Any())
        {
            _disputeCodes = await _taldazaService.Dispute.GetDisputeCodes();
        }


        _timeLine = GenerateTimeline(_invoiceSummaryDataDto);

        // The Where runs lazily while the loop adds, so a duplicate InvoiceLineId in one invoice
        // is skipped instead of making Add throw. For example, two lines with id 7 add only the
        // first. Keys already present from earlier loads keep their old identifier.
        foreach (var line in _invoiceSummaryDataDto.LineItems.Where(line => !_lineItemDisplayIdMap.ContainsKey(line.InvoiceLineId)))
        {
            _lineItemDisplayIdMap.Add(line.InvoiceLineId,line.LineIdentifier);
        }
        
    }

    /// <summary>
    /// Reloads only the summary, the disputes and the timeline. The remittance detail, files, check
    /// list, codes and id map keep their values from the last full load.
    /// </summary>
    private async Task Refresh()
    {
        _invoiceSummaryDataDto = await _taldazaService.InvoiceSummary[InvoiceNumber].DataAsync();
        _invoiceDisputes = ExtractDisputeDetails(_invoiceSummaryDataDto);
        _timeLine = GenerateTimeline(_invoiceSummaryDataDto);
    }

    /// <summary>
    /// Collects dated events from the summary and returns them sorted by date. The invoice file,
    /// disputes and related invoices come from the parameter, while the remittance and file lookups
    /// read the _invoiceSummaryDataDto field. Both call sites assign that field to the same summary
    /// beforehand.
    /// </summary>
    List<TimelineModel> GenerateTimeline(InvoiceSummaryDataDto invoiceSummaryDataDto)
    {
        var timeLine = new List<TimelineModel>();
        // Ends up holding the DisputeTaldazaFileId of the last line, in LineItems order, whose
        // chosen dispute has a positive file id. For example, line A with 12 and then line B with
        // 15 leave 15, so at most one dispute-file event is added.
        var disputeTaldazaFileId = 0;

        timeLine.Add(new TimelineModel()
        {
            Date = DateOnly.FromDateTime(invoiceSummaryDataDto.InvoiceFile.InvoiceFileTimestamp),
            Title = "Invoice File " + invoiceSummaryDataDto.InvoiceFile.FileName + " Received",
        });


        foreach (var lineItem in invoiceSummaryDataDto.LineItems) 
        {
            if (lineItem.DisputeDetails.Count > 0)
            {
                // The first dispute whose status is not Deleted, compared through int casts, is
                // the only one shown for the line. Later disputes on the same line add no event.
                var dispute = lineItem.DisputeDetails.Find(disputeDetail => (int)disputeDetail.StatusCode != (int)eGeneralStatus.Deleted);

                if (dispute != null)
                {
                    timeLine.Add(new TimelineModel()
                    {
                        Date = dispute.CreatedDate,
                        Title = "Dispute Raised for Line Item " + lineItem.LineIdentifier + ". Comment: " + dispute.ReasonComment,
                        Color = Color.Error
                    });

                    if(dispute.DisputeTaldazaFileId>0)
                    {
                        disputeTaldazaFileId = dispute.DisputeTaldazaFileId;
                    }
                }
            }
        }

        foreach (var invoiceSummary in invoiceSummaryDataDto.RelatedInvoices)
        {

            // A related invoice with no date gets DateOnly.MinValue, so it sorts before every
            // other event. These are the only entries here that set RelativePath, which is what
            // makes RenderTimelineItem render them as links.
            timeLine.Add(new TimelineModel()
            {
                Date = invoiceSummary.InvoiceDate ?? DateOnly.MinValue,
                Title = "Old Invoice " + invoiceSummary.InvoiceNumber + " available",
                Color = Color.Warning,
                RelativePath =  UrlHelpers.GetInvoiceSummaryUrl(OrgCode, invoiceSummary.InvoiceNumber)
            });
        }

        if (_invoiceSummaryDataDto.RemittanceDetails.Count > 0)
        {
            // The first remittance that is not Deleted is used. If PaymentDate is missing, today's
            // date stands in, so the event sorts after anything dated earlier than today.
            var remittance = _invoiceSummaryDataDto.RemittanceDetails.FirstOrDefault(r => (int)r.RemittanceDetailStatusId != (int)eGeneralStatus.Deleted);

            if (remittance != null)
            {
                // Always show the Remittance raised event
                timeLine.Add(new TimelineModel()
                {
                    Date = remittance.PaymentDate ?? DateOnly.FromDateTime(DateTime.Today),
                    Title = "Remittance Issued with Ref: " + remittance.PaymentReference,
                    Color = Color.Success
                });

                // The remittance file event needs both ids above zero. The file itself is looked
                // up only by RemittanceTaldazaFileId, and nothing shows if it isn't among
                // RelatedFiles.
                if (remittance.RemittanceFileId > 0 && remittance.RemittanceTaldazaFileId > 0)

                {
                    var remittanceFile = _invoiceSummaryDataDto.RelatedFiles.Find(f => f.FileId == remittance.RemittanceTaldazaFileId);
                    if (remittanceFile != null)
                    {
                        // If CreatedOnUtc is missing, the local date today is used instead.
                        timeLine.Add(new TimelineModel()
                        {
                            Date = DateOnly.FromDateTime(remittanceFile.CreatedOnUtc ?? DateTime.Today),
                            Title = "Remittance File " + remittanceFile.FileName + " Generated.",
                            Color = Color.Success
                        });
                    }
                }
            }
        }

        if (disputeTaldazaFileId > 0)
        {
            // The dispute file is searched for among RelatedFiles by FileId; if it is not there,
            // no event is added.
            var disputeFile = _invoiceSummaryDataDto.RelatedFiles.Find(f => f.FileId == disputeTaldazaFileId);
            if (disputeFile != null)
            {
                timeLine.Add(new TimelineModel()
                {
                    Date = DateOnly.FromDateTime(disputeFile.CreatedOnUtc?? DateTime.Today),
                    Title = "Dispute File " + disputeFile.FileName + " Generated.",
                    Color = Color.Warning
                });
            }
        }

        // OrderBy is a stable sort, so events on the same date keep their insertion order: invoice
        // file, disputes, related invoices, remittance, remittance file, then dispute file. For
        // example, an invoice received and a dispute raised on the same day are listed in that
        // order.
        return  timeLine.OrderBy(x => x.Date).ToList();
    }
    /// <summary>
    /// Concatenates each line's DisputeDetails in line order, deleted entries included. Only
    /// disputes attached to line items appear in the result.
    /// </summary>
    List<DisputeDetailItemDto> ExtractDisputeDetails(InvoiceSummaryDataDto invoiceSummaryDataDto)
    {
        List<DisputeDetailItemDto> result = new List<DisputeDetailItemDto>();

        foreach (var lineItem in invoiceSummaryDataDto.LineItems)
        {
            result.AddRange(lineItem.DisputeDetails);
        }

        return result;
    }
    
    /// <summary>
    /// Opens DisputeDialog for one line. If the id is not in the map, the title ends after the
    /// colon. The three dialog methods pass the same codes, org, id map and callback. They differ
    /// only in the target they set: a single line id, the invoice summary id, or a list of line
    /// ids.
    /// </summary>
    async Task ShowRaiseDisputeDialog(int invoiceLineId)
    {
        var title = "Dispute Line Item: " + _lineItemDisplayIdMap.GetValueOrDefault(invoiceLineId, "");
        
        var parameters = new DialogParameters<DisputeDialog>
        {
            { p => p.InvoiceLineItemId, invoiceLineId },
            { p => p.DisputeCodes, _disputeCodes },
            { p => p.OrgCode, OrgCode },
            { p => p.LineItemDisplayIdMap, _lineItemDisplayIdMap },
            { p => p.OnDisputeRaised, EventCallback.Factory.Create<int>(this, OnDisputeRaised) },
        };

        // With BackdropClick false, clicking outside the dialog does not close it, so it ends only
        // through its own controls.
        var options = new DialogOptions()
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Medium,
            FullWidth = true
        };

        // ShowAsync returns once the dialog is shown and its result is not awaited. The page
        // learns that a dispute was raised only through OnDisputeRaised.
        await Dialog.ShowAsync<DisputeDialog>(title, parameters, options);
    }
    /// <summary>
    /// Disputes the whole invoice by passing InvoiceSummaryId and no line id. The title uses the
    /// summary's own InvoiceNumber rather than the route value.
    /// </summary>
    async Task ShowInvoiceDisputeDialog()
    {
        
        var parameters = new DialogParameters<DisputeDialog>
        {
            { p => p.InvoiceSummaryId, _invoiceSummaryDataDto.InvoiceSummaryId },
            { p => p.OrgCode, OrgCode },
            { p => p.DisputeCodes, _disputeCodes },
            { p => p.LineItemDisplayIdMap, _lineItemDisplayIdMap },
            { p => p.OnDisputeRaised, EventCallback.Factory.Create<int>(this, OnDisputeRaised) },

        };

        var options = new DialogOptions()
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Medium,
            FullWidth = true
        };

        await Dialog.ShowAsync<DisputeDialog>("Dispute the whole Invoice "+_invoiceSummaryDataDto.InvoiceNumber, parameters, options);
    }

    async Task ShowDisputeLineItemsDialog(List<int> lineItems)
    {
        // Unknown ids become empty strings. For example, ids 4 and 9 with only 4 mapped to "L1"
        // give the title "Dispute Line Items L1,".
        var lineItemUiIds = lineItems.Select(i => _lineItemDisplayIdMap.GetValueOrDefault(i,"")).ToList();
        
        var parameters = new DialogParameters<DisputeDialog>
        {
            { p => p.InvoiceLineItemIdList, lineItems },
            { p => p.OrgCode, OrgCode },
            { p => p.DisputeCodes, _disputeCodes },
            { p => p.LineItemDisplayIdMap, _lineItemDisplayIdMap },
            { p => p.OnDisputeRaised, EventCallback.Factory.Create<int>(this, OnDisputeRaised) },

        };

        var options = new DialogOptions()
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Medium,
            FullWidth = true
        };

        await Dialog.ShowAsync<DisputeDialog>("Dispute Line Items " + String.Join(',',lineItemUiIds), parameters, options);
    }


    /// <summary>
    /// The dispute id is ignored, so any raised dispute triggers a refresh. The callback was
    /// created with this page as its receiver, so Blazor re-renders the page once it completes and
    /// the rebuilt disputes and timeline appear.
    /// </summary>
    async Task OnDisputeRaised(int disputeId)
    {
        await Refresh();
    }

    /// <summary>
    /// Picks the chip colour for a check-list status. Any status other than the three named ones
    /// falls through to Error.
    /// </summary>
    Color GetChipColor(eInvoiceCheckListItemStatus status)
    {
        switch (status)
        {
            case eInvoiceCheckListItemStatus.Done:
                return Color.Success;
            case eInvoiceCheckListItemStatus.Outstanding:
                return Color.Info;
            case eInvoiceCheckListItemStatus.InProgress:
                return Color.Warning;
            default:
                return Color.Error;
        }
    }

    /// <summary>
    /// The page renders only inside AlsalioSecurePage, which is given Read permission on "/org/taldaza"
    /// for this org.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        // Each builder, including every child fragment, starts its own numbering at 0.
        builder.OpenComponent<AlsalioSecurePage>(0);
        builder.AddAttribute(1, "Org", OrgCode);
        builder.AddAttribute(2, "Resource", "/org/taldaza");
        builder.AddAttribute(3, "Permission", Permission.Read);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderPage);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the page shell: the title, a header holding the load error, and the tab set as main
    /// content.
    /// </summary>
    private void RenderPage(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioPage>(0);
        builder.AddAttribute(1, "Title", _title);
        builder.AddAttribute(2, "MinHeight", "70vh");
        builder.AddAttribute(3, "HeaderContent", (RenderFragment)(header =>
        {
            header.OpenComponent<AlsalioErrorMessage>(0);
            header.AddAttribute(1, "Message", _pageLoadError);
            header.AddAttribute(2, "Visible", !string.IsNullOrWhiteSpace(_pageLoadError));
            header.CloseComponent();
        }));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderTabs);
        builder.CloseComponent();
    }

    /// <summary>
    /// ActiveId comes straight from the route, so it is null on the route without a tab segment.
    /// The tabs are placed ten apart because each AddTab call uses sequence through sequence+4.
    /// </summary>
    private void RenderTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioTabSet>(0);
        builder.AddAttribute(1, "ActiveId", TabName);
        builder.AddAttribute(2, "IdList", new string[] { "Details", "Disputes", "Remittance", "Files" });
        builder.AddAttribute(3, "TabPageUrl", _tabPageUrl);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(tabs =>
        {
            AddTab(tabs, 0, "Details", "Details", RenderDetailsTab);
            AddTab(tabs, 10, "Disputes", "Disputes", RenderDisputesTab);
            AddTab(tabs, 20, "Remittance", "Remittance", RenderRemittanceTab);
            AddTab(tabs, 30, "Files", "Files", RenderFilesTab);
            AddTab(tabs, 40, "Check_List", "Check List", RenderCheckListTab);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits one tab and consumes sequence through sequence+4. Callers in the same builder must
    /// therefore space their calls at least five apart.
    /// </summary>
    private static void AddTab(RenderTreeBuilder builder, int sequence, string id, string title, RenderFragment content)
    {
        builder.OpenComponent<AlsalioTab>(sequence);
        builder.AddAttribute(sequence + 1, "Id", id);
        builder.AddAttribute(sequence + 2, "Title", title);
        builder.AddAttribute(sequence + 3, "Outlined", false);
        builder.AddAttribute(sequence + 4, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps content in a padded MudPaper and consumes sequence through sequence+3.
    /// </summary>
    private static void AddPaper(RenderTreeBuilder builder, int sequence, int elevation, RenderFragment content)
    {
        builder.OpenComponent<MudPaper>(sequence);
        builder.AddAttribute(sequence + 1, "Elevation", elevation);
        builder.AddAttribute(sequence + 2, "Class", "pa-3");
        builder.AddAttribute(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out a grid with two half-width cells, the summary and the timeline, followed by two
    /// line breaks and the line-items grid. The grid's three events open the three dispute dialogs.
    /// The paper at sequence 3 takes 3 to 6, which is clear of the 0 to 2 used before it.
    /// </summary>
    private void RenderDetailsTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(0);
            grid.AddAttribute(1, "xs", 6);
            grid.AddAttribute(2, "sm", 6);
            grid.AddAttribute(3, "ChildContent", (RenderFragment)(item => AddPaper(item, 0, 1, summary =>
            {
                summary.OpenComponent<InvoiceDetailsPageComponents.InvoiceSummary>(0);
                summary.AddAttribute(1, "InvoiceSummaryData", _invoiceSummaryDataDto);
                summary.CloseComponent();
            })));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(4);
            grid.AddAttribute(5, "xs", 6);
            grid.AddAttribute(6, "sm", 6);
            // Each fragment restarts its numbering, so AddPaper at 0 here cannot collide with the
            // grid's own sequences.
            grid.AddAttribute(7, "ChildContent", (RenderFragment)(item => AddPaper(item, 0, 1, RenderTimeline)));
            grid.CloseComponent();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(2, "<br>\r\n<br>");

        AddPaper(builder, 3, 1, paper =>
        {
            paper.OpenComponent<InvoiceLineItemsGrid>(0);
            paper.AddAttribute(1, "LineItems", _invoiceSummaryDataDto.LineItems);
            paper.AddAttribute(2, "OnRaiseDisputeClicked", EventCallback.Factory.Create<int>(this, ShowRaiseDisputeDialog));
            paper.AddAttribute(3, "OnDisputeLineIItemsClicked", EventCallback.Factory.Create<List<int>>(this, ShowDisputeLineItemsDialog));
            paper.AddAttribute(4, "OnDisputeWholeInvoiceClicked", EventCallback.Factory.Create(this, ShowInvoiceDisputeDialog));
            paper.CloseComponent();
        });
    }

    /// <summary>
    /// Renders a heading and then one MudTimelineItem per entry of _timeLine, in the order
    /// GenerateTimeline sorted them.
    /// </summary>
    private void RenderTimeline(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddAttribute(1, "Typo", Typo.input);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Timeline")));
        builder.CloseComponent();

        builder.OpenComponent<MudTimeline>(3);
        builder.AddAttribute(4, "TimelinePosition", TimelinePosition.Start);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(timeline =>
        {
            foreach (var item in _timeLine)
            {
                timeline.OpenComponent<MudTimelineItem>(0);
                timeline.AddAttribute(1, "Color", item.Color);
                timeline.AddAttribute(2, "Size", Size.Small);
                timeline.AddAttribute(3, "Variant", Variant.Text);
                // Each foreach iteration has its own item variable, so every fragment renders its
                // own entry rather than the last one.
                timeline.AddAttribute(4, "ChildContent", (RenderFragment)(content => RenderTimelineItem(content, item)));
                timeline.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The link branch uses sequences 0 to 4, the plain branch starts at 5, and the date starts at
    /// 10. The two shapes therefore never share sequence numbers, while the date frame keeps the
    /// same number in both.
    /// </summary>
    private static void RenderTimelineItem(RenderTreeBuilder builder, TimelineModel item)
    {
        if (item.RelativePath != string.Empty)
        {
            builder.OpenComponent<MudLink>(0);
            builder.AddAttribute(1, "Href", item.RelativePath);
            builder.AddAttribute(2, "Underline", Underline.Always);
            builder.AddAttribute(3, "Target", "_blank");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(link => AddText(link, 0, Typo.body1, null, item.Title)));
            builder.CloseComponent();
        }
        else
        {
            AddText(builder, 5, Typo.body1, null, item.Title);
        }

        // The "yyy" year part prints at least three digits, so a four-digit year still prints in
        // full.
        AddText(builder, 10, Typo.body2, "mud-text-secondary", item.Date.ToString("dd-MMM-yyy"));
    }

    /// <summary>
    /// The class attribute is the only conditional frame. Its slot at sequence+2 stays reserved, so
    /// ChildContent keeps sequence+3 whether or not the class is set.
    /// </summary>
    private static void AddText(RenderTreeBuilder builder, int sequence, Typo typo, string? cssClass, string text)
    {
        builder.OpenComponent<MudText>(sequence);
        builder.AddAttribute(sequence + 1, "Typo", typo);
        if (cssClass != null)
        {
            builder.AddAttribute(sequence + 2, "Class", cssClass);
        }
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Passes the flattened disputes, deleted ones included, to the grid component.
    /// </summary>
    private void RenderDisputesTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DisputeDetailsGrid>(0);
        builder.AddAttribute(1, "DisputeItems", _invoiceDisputes);
        builder.CloseComponent();
    }

    /// <summary>
    /// With a remittance, the tab shows a centred half-width paper holding a dense striped table;
    /// otherwise it shows a warning alert. The alert starts at sequence 10 so its frames are never
    /// matched against the grid's.
    /// </summary>
    private void RenderRemittanceTab(RenderTreeBuilder builder)
    {
        if (_remittanceDetail != null)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddAttribute(1, "Justify", Justify.Center);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(0);
                grid.AddAttribute(1, "xs", 6);
                grid.AddAttribute(2, "ChildContent", (RenderFragment)(item => AddPaper(item, 0, 2, paper =>
                {
                    paper.OpenComponent<MudSimpleTable>(0);
                    paper.AddAttribute(1, "Hover", false);
                    paper.AddAttribute(2, "Dense", true);
                    paper.AddAttribute(3, "Elevation", 0);
                    paper.AddAttribute(4, "Striped", true);
                    paper.AddAttribute(5, "Bordered", true);
                    paper.AddAttribute(6, "ChildContent", (RenderFragment)RenderRemittanceTable);
                    paper.CloseComponent();
                })));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
            // Returning here keeps the alert out of the same render as the grid.
            return;
        }

        builder.OpenComponent<MudAlert>(10);
        builder.AddAttribute(11, "Severity", Severity.Warning);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "No remittance advice issued.")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits six label and value rows spaced ten apart, because each row uses sequence through
    /// sequence+3. The status row shows the ToString of RemittanceDetailStatusId, and the three
    /// amounts go through the "C" currency format.
    /// </summary>
    private void RenderRemittanceTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "tbody");
        AddRemittanceRow(builder, 10, "Payment Date", _remittanceDetail.PaymentDate);
        AddRemittanceRow(builder, 20, "Remittance Status ", _remittanceDetail.RemittanceDetailStatusId.ToString());
        AddRemittanceRow(builder, 30, "Amount Gst", CurrencyHelper.FormatCurrency(_remittanceDetail.AmountPaidGst, "C"));
        AddRemittanceRow(builder, 40, "Amount Ex Gst", CurrencyHelper.FormatCurrency(_remittanceDetail.AmountPaidExclGst, "C"));
        AddRemittanceRow(builder, 50, "Amount Inc Gst", CurrencyHelper.FormatCurrency(_remittanceDetail.AmountPaidIclGst, "C"));
        AddRemittanceRow(builder, 60, "Payment Reference ", _remittanceDetail.PaymentReference);
        builder.CloseElement();
    }

    /// <summary>
    /// The label is written as raw markup, so only fixed strings such as those from
    /// RenderRemittanceTable belong there. The value goes through AddContent and renders as text,
    /// and a null value leaves the cell empty.
    /// </summary>
    private static void AddRemittanceRow(RenderTreeBuilder builder, int sequence, string label, object? value)
    {
        builder.OpenElement(sequence, "tr");
        builder.AddMarkupContent(sequence + 1, "<td>" + label + "</td> ");
        builder.OpenElement(sequence + 2, "td");
        builder.AddContent(sequence + 3, value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Lists the related files with name, creation date and a right-sticky column whose button
    /// links to DownloadUrl in a new tab. Filtering is off; the existing note covers how sorting is
    /// set.
    /// </summary>
    private void RenderFilesTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDataGrid<TaldazaFileItemDto>>(0);
        builder.AddAttribute(1, "Elevation", 0);
        builder.AddAttribute(2, "Items", _relatedFiles);
        builder.AddAttribute(3, "Filterable", false);
        // The grid sorts through SortMode, while the template columns pass Sortable (bool?)false.
        builder.AddAttribute(4, "SortMode", SortMode.Multiple);
        builder.AddAttribute(5, "Hover", false);
        builder.AddAttribute(6, "Dense", true);
        builder.AddAttribute(7, "Columns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<PropertyColumn<TaldazaFileItemDto, string>>(0);
            columns.AddAttribute(1, "Property", (Expression<Func<TaldazaFileItemDto, string>>)(x => x.FileName));
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<TaldazaFileItemDto, DateTime?>>(2);
            columns.AddAttribute(3, "Property", (Expression<Func<TaldazaFileItemDto, DateTime?>>)(x => x.CreatedOnUtc));
            // The date column shows only the day part of CreatedOnUtc in this pattern, and an
            // empty value leaves the cell blank.
            columns.AddAttribute(4, "Format", "dd-MMM-yyyy");
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<TaldazaFileItemDto>>(5);
            columns.AddAttribute(6, "StickyRight", true);
            columns.AddAttribute(7, "Sortable", (bool?)false);
            columns.AddAttribute(8, "Filterable", (bool?)false);
            columns.AddAttribute(9, "CellTemplate", (RenderFragment<CellContext<TaldazaFileItemDto>>)(context => cell =>
            {
                cell.OpenComponent<MudIconButton>(0);
                cell.AddAttribute(1, "Href", context.Item.DownloadUrl);
                cell.AddAttribute(2, "Target", "_blank");
                cell.AddAttribute(3, "Size", Size.Small);
                cell.AddAttribute(4, "Icon", DownloadIcon);
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders nothing at all when the check list is empty, so that tab body stays blank.
    /// </summary>
    private void RenderCheckListTab(RenderTreeBuilder builder)
    {
        if (_checkListItems.Count > 0)
        {
            builder.OpenComponent<MudDataGrid<InvoiceCheckListItemDto>>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "Items", _checkListItems);
            builder.AddAttribute(3, "Filterable", false);
            builder.AddAttribute(4, "SortMode", SortMode.Multiple);
            builder.AddAttribute(5, "Hover", false);
            builder.AddAttribute(6, "Dense", true);
            builder.AddAttribute(7, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<PropertyColumn<InvoiceCheckListItemDto, string>>(0);
                columns.AddAttribute(1, "Property", (Expression<Func<InvoiceCheckListItemDto, string>>)(x => x.Name));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<InvoiceCheckListItemDto, string>>(2);
                columns.AddAttribute(3, "Property", (Expression<Func<InvoiceCheckListItemDto, string>>)(x => x.Code));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<InvoiceCheckListItemDto, string>>(4);
                columns.AddAttribute(5, "Property", (Expression<Func<InvoiceCheckListItemDto, string>>)(x => x.Category));
                columns.CloseComponent();

                // The status column shows a coloured chip whose text is the enum name from
                // ToString, with the colour taken from GetChipColor.
                columns.OpenComponent<TemplateColumn<InvoiceCheckListItemDto>>(6);
                columns.AddAttribute(7, "StickyRight", true);
                columns.AddAttribute(8, "Sortable", (bool?)false);
                columns.AddAttribute(9, "Filterable", (bool?)false);
                columns.AddAttribute(10, "CellTemplate", (RenderFragment<CellContext<InvoiceCheckListItemDto>>)(context => cell =>
                {
                    cell.OpenComponent<MudChip<string>>(0);
                    cell.AddAttribute(1, "Size", Size.Small);
                    cell.AddAttribute(2, "Color", GetChipColor(context.Item.CheckStatusId));
                    cell.AddAttribute(3, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, context.Item.CheckStatusId.ToString())));
                    cell.CloseComponent();

                    // The exact, case-sensitive code QNTY adds a button linking to the
                    // reconciliation details for this org and the route's invoice number. Other
                    // codes show only the chip.
                    if (context.Item.Code == "QNTY")
                    {
                        cell.OpenComponent<MudIconButton>(4);
                        cell.AddAttribute(5, "Size", Size.Small);
                        cell.AddAttribute(6, "Color", Color.Info);
                        cell.AddAttribute(7, "Icon", OpenLinkIcon);
                        cell.AddAttribute(8, "Href", UrlHelpers.GetInvoiceReconciliationDetailsUrl(OrgCode, InvoiceNumber));
                        cell.CloseComponent();
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<InvoiceCheckListItemDto, string>>(11);
                columns.AddAttribute(12, "Property", (Expression<Func<InvoiceCheckListItemDto, string>>)(x => x.Notes));
                columns.CloseComponent();

                // StartedAtUtc is shown with time to the second, unlike the day-only dates in the
                // Files tab.
                columns.OpenComponent<PropertyColumn<InvoiceCheckListItemDto, DateTime?>>(13);
                columns.AddAttribute(14, "Property", (Expression<Func<InvoiceCheckListItemDto, DateTime?>>)(x => x.StartedAtUtc));
                columns.AddAttribute(15, "Format", "dd-MMM-yyyy HH:mm:ss");
                columns.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

}
