/*
 * Shows an invoice's summary as a "Summary" heading above a dense, striped, bordered table of ten
 * label and value rows. The values are the NMI, distributor code, jurisdiction, line-item period,
 * status, issue date, three currency amounts and due date. Rows come from one shared helper, and
 * the period is derived from the invoice's line items.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Portal.Controls.Helpers;

namespace BraroLio.Taldaza.FrontEnd.Pages.InvoiceDetailsPageComponents;

public class InvoiceSummary : ComponentBase
{
    [Parameter, EditorRequired] public InvoiceSummaryDataDto InvoiceSummaryData { get; set; } = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.input);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, "Summary")));
        builder.CloseComponent();

        builder.OpenComponent<MudSimpleTable>(4);
        builder.AddComponentParameter(5, "Hover", false);
        builder.AddComponentParameter(6, "Dense", true);
        builder.AddComponentParameter(7, "Elevation", 0);
        builder.AddComponentParameter(8, "Striped", true);
        builder.AddComponentParameter(9, "Bordered", true);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)BuildSummaryRows);
        builder.CloseComponent();
    }

    private void BuildSummaryRows(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "tbody");
        AddRow(builder, 1, "NMI ", InvoiceSummaryData.Nmi);
        // MDP invoices get the label "MDP "; all others get "Distributor ". The code is read
        // through InvoiceFile.Distributor, so both must be non-null.
        AddRow(builder, 2, InvoiceSummaryData.IsMdpInvoice ? "MDP " : "Distributor ",
            InvoiceSummaryData.InvoiceFile.Distributor.DistributorCode);
        // Jurisdiction and status are shown as the raw ToString of their ids, with no lookup.
        AddRow(builder, 3, "Jurisdiction ", InvoiceSummaryData.JurisdictionId.ToString());
        AddRow(builder, 4, "Period ", GetPeriodFromLineItems(InvoiceSummaryData.LineItems));
        AddRow(builder, 5, "Invoice Status ", InvoiceSummaryData.InvoiceSummaryStatusId.ToString());
        // The dd-MMM-yyyy format gives a two-digit day, an abbreviated month name and a four-digit
        // year, followed by a trailing space.
        AddRow(builder, 6, "Issued ", $"{InvoiceSummaryData.InvoiceDate:dd-MMM-yyyy} ");
        AddRow(builder, 7, "AmountExclGst ", CurrencyHelper.FormatCurrency(InvoiceSummaryData.AmountExclGst, "C"));
        AddRow(builder, 8, "GstPayable ", CurrencyHelper.FormatCurrency(InvoiceSummaryData.GstPayable, "C"));
        AddRow(builder, 9, "Total ", CurrencyHelper.FormatCurrency(InvoiceSummaryData.AmountInclGst, "C"));
        AddRow(builder, 10, "Due Date ", $"{InvoiceSummaryData.DueDate:dd-MMM-yyyy} ");
        builder.CloseElement();
    }

    /// <summary>
    /// Wrapping each row in a region lets the inner sequence numbers 0 to 4 repeat across all ten
    /// calls, which differ only in their outer sequence numbers 1 to 10.
    /// </summary>
    private static void AddRow(RenderTreeBuilder builder, int sequence, string label, object? value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "td");
        builder.AddContent(2, label);
        builder.CloseElement();
        builder.OpenElement(3, "td");
        builder.AddContent(4, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The period runs from the earliest PeriodStart to the latest PeriodEnd across all items, so
    /// gaps between items are not shown. For example, one item from C to D and another from A to B,
    /// with A earliest and D latest, give "A to D".
    /// </summary>
    private string GetPeriodFromLineItems(List<TaldazaInvoiceLineItemDto> lineItems)
    {
        // Returning early gives an empty cell for an invoice with no items and keeps Min and Max
        // from running on an empty sequence, where they throw for non-nullable values.
        if (lineItems.Count == 0)
        {
            return string.Empty;
        }

        var startDate = lineItems.Min(x => x.PeriodStart);
        var endDate = lineItems.Max(x => x.PeriodEnd);

        return $"{startDate:dd-MMM-yyyy} to {endDate:dd-MMM-yyyy}";
    }
}
