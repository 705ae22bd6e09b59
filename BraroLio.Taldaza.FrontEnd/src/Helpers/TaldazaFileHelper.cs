using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Forms;
using System.Globalization;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;
using BraroLio.Taldaza.FrontEnd.Pages.ReconPageComponents;
using BraroLio.Taldaza.SharedModel.Exceptions;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Taldaza.FrontEnd.Helpers;

public static class TaldazaFileHelper
{
    /// <summary>
    /// Processes the TALDAZA reconciliation import file.
    /// </summary>
    /// <param name="file">The browser file.</param>
    /// <returns>The TALDAZA reconciliation review models.</returns>
    public static async Task<List<TaldazaReconReviewModel>> ProcessTaldazaReconImportFile(
        IBrowserFile file
    )
    {
        try
        {
            // The whole file is buffered in memory, and the cast to int means the size must fit in
            // an int.
            var buffer = new byte[file.Size];
            // Same 512000-byte cap as the wrapper: a larger file throws here and ends up as the
            // generic upload failure.
            await file.OpenReadStream(512000).ReadExactlyAsync(buffer, 0, (int)file.Size);
            var result = Encoding.UTF8.GetString(buffer).Split('\n');

            // Fewer than two pieces means there is no newline, so the file holds at most a header
            // and no data rows.
            if (result.Length < 2)
            {
                throw new BraroLioTaldazaFileContentError("No valid data found in the file.");
            }

            // Skips the header row and drops blank lines. Every remaining row must have at least
            // 22 comma-separated fields in export column order; a missing field or an unparsable
            // number throws. Fields containing commas must be enclosed in double quotes, with any
            // double quote inside such a field written twice.
            var models = result
                .Skip(1)
                .Select(x => x.TrimEnd('\n').TrimEnd('\r'))
                .Where(x => !string.IsNullOrEmpty(x))
                .Select(x => SplitCsvLine(x))
                .Select(x => new TaldazaReconReviewModel
                {
                    Invoice = x[0].Trim(),
                    TaldazaLine = x[1].Trim(),
                    Network = x[2].Trim(),
                    Nmi = x[3].Trim(),
                    Category = x[4],
                    NetworkTarrif = x[5],
                    NetworkBillingStart = x[6],
                    NetworkBillingEnd = x[7],
                    NeworkQuantity = decimal.Parse(x[8]),
                    NetworkRate = decimal.Parse(x[9]),
                    NetworkAmount = decimal.Parse(x[10]),
                    Uom = x[11].Trim(),
                    Description = x[12],
                    BillingQty = decimal.Parse(x[13]),
                    BillingRate = decimal.Parse(x[14]),
                    BillingAmount = decimal.Parse(x[15]),
                    QtyDifference = decimal.Parse(x[16]),
                    TotalDifferece = decimal.Parse(x[17]),
                    SettlementComment = x[18].Trim(),
                    CAndIcomments = x[19],
                    DisputeCode = x[20],
                    DisputeStatus = x[21],
                })
                .ToList();

            // Invoice and Taldaza line are trimmed above, so a field holding only spaces also fails
            // this check.
            if (models.Any(x => string.IsNullOrEmpty(x.Invoice) || string.IsNullOrEmpty(x.TaldazaLine)))
            {
                throw new BraroLioTaldazaFileContentError(
                    "Invalid lines found in the file.Invoice number & Taldaza line identifier is mandetory"
                );
            }

            return models;
        }
        catch (Exception e)
        {
            // Every failure, including the two specific content errors above, is replaced by one
            // generic message, and only the console keeps the real cause.
            Console.WriteLine(e);
            throw new BraroLioTaldazaFileContentError("Failed to upload file. Please try again.");
        }
    }

    private static readonly CsvConfiguration LineConfiguration = new(CultureInfo.InvariantCulture) { BadDataFound = null };

    /// <summary>
    /// Splits one line as the export's CsvHelper writer (DataResult.ExportToCsvString) quotes it.
    /// </summary>
    private static string[] SplitCsvLine(string line)
    {
        using var parser = new CsvParser(new StringReader(line), LineConfiguration);
        return parser.Read() ? parser.Record! : [];
    }

    /// <summary>
    /// Generates the TALDAZA reconciliation review file.
    /// </summary>
    /// <param name="items">The items to be added to the file.</param>
    /// <returns>The file.</returns>
    public static DotNetStreamReference GenerateTaldazaReconReviewFile(List<ReconResultMultiGroupedViewModel> items)
    {
        var Result = new DataResult();
        // The column order must match the field indexes read by ProcessTaldazaReconImportFile so that
        // an exported file can be imported again.
        Result.Columns.AddRange(
            [
                new("Invoice"),
                new("Taldaza Line"),
                new("Network"),
                new("Nmi"),
                new("Category"),
                new("Network Tarrif"),
                new("Network Billing Start"),
                new("Network Billing End"),
                new("Nework Quantity"),
                new("Network Rate"),
                new("Network Amount"),
                new("Uom"),
                new("Description"),
                new("Billing Qty"),
                new("Billing Rate"),
                new("Billing Amount"),
                new("Qty Difference"),
                new("Total Differece"),
                new("Settlement Comment"),
                new("C&Icomments"),
                new("Dispute Code"),
                new("Dispute Status"),
            ]
        );

        for (var i = 0; i < items.Count(); i++)
        {
            // TaldazaPeriods must contain a '-' or periods[1] throws. A value with more dashes, for
            // example "2024-01-01-2024-01-31", is split at every dash, giving start "2024" and end
            // "01".
            var periods = items[i].TaldazaPeriods.Split("-");
            Result.Data.Add(
                [
                    items[i].TaldazaInvoiceNumbersText,
                    items[i].TaldazaInvoiceLineNumbers,
                    items[i].DistributorCode,
                    items[i].Nmi,
                    items[i].TaldazaItemCode,
                    items[i].TaldazaTariffCode,
                    periods[0],
                    periods[1],
                    items[i].TaldazaQuantity,
                    items[i].TaldazaRate,
                    items[i].TaldazaTotal,
                    items[i].TaldazaUom ?? string.Empty,
                    items[i].TaldazaDescription ?? string.Empty,
                    items[i].BillingQuantity,
                    items[i].BillingRate,
                    items[i].BillingTotal,
                    items[i].DiffQuantity,
                    items[i].DiffTotal,
                    string.Empty, // Settlement Comments
                    string.Empty, // Comments
                    string.Empty, // Dispute Code
                    string.Empty  // Dispute Status
                ]
            );
        }
        var sr = Result.ExportToCsvString();

        var fileReference = new DotNetStreamReference(
            new MemoryStream(Encoding.UTF8.GetBytes(sr)),
            leaveOpen: false
        );
        return fileReference;
    }
}
