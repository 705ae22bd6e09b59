// STAND-IN (Taldaza back end, see TaldazaRepo.cs): reads a network-invoice CSV through Taldaza.SharedModel's row
// parsers (TaldazaDtoExtensions) and create DTOs into an invoice file of invoice summaries and line items.
using System.Globalization;
using BraroLio.Taldaza.SharedModel.Consts;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Exceptions;
using BraroLio.Taldaza.SharedModel.Extensions;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Stubs.Taldaza;

public static class NetworkInvoiceFile
{
    /// <summary>
    /// One invoice file from the text: each 020 row opens an invoice (its distributor found by the
    /// row's ABN), each charge row (100, 200, 400, 541, 600, 900) is a line of the invoice it names;
    /// header, footer and detail rows (010, 011, 021) are counted only. A row that fits no layout, an
    /// unknown ABN or a line of an invoice not in the file refuses the whole file (ArgumentException).
    /// </summary>
    public static InvoiceFile Read(string text, Func<string, Distributor?> distributorByAbn, Func<string, int> uomId)
    {
        var file = new InvoiceFile { Direction = TaldazaConsts.IN, InvoiceFileTimestamp = DateTime.UtcNow };
        Distributor? distributor = null;
        var rows = text.Split('\n').Select(r => r.TrimEnd('\r')).Where(r => r.Trim().Length > 0).ToList();
        try
        {
            foreach (var cols in rows.Select(r => r.Split(',')))
            {
                file.TaldazaRecordCount++;
                switch (cols[0].Trim())
                {
                    case "010" or "011" or "021":
                        break;
                    case "020":
                        var profile = cols.To020InvoiceSummaryProfile(null);
                        var abn = profile.DistributorAbn ?? string.Empty;
                        var owner = distributorByAbn(abn) ?? throw new ArgumentException($"No distributor has the ABN {abn}");
                        if (distributor != null && distributor.DistributorId != owner.DistributorId)
                            throw new ArgumentException("The file holds invoices of more than one distributor");
                        distributor = owner;
                        file.InvoiceSummaries.Add(Invoice(profile, owner.JurisdictionId));
                        file.InvoiceRecordCount++;
                        break;
                    default:
                        var line = Line(cols, distributor?.JurisdictionId, uomId);
                        var invoice = file.InvoiceSummaries.LastOrDefault(i => i.InvoiceNumber == line.InvoiceNumber)
                                      ?? throw new ArgumentException($"Line {line.Item.LineIdentifier} names invoice {line.InvoiceNumber}, which the file does not hold");
                        invoice.Nmi = string.IsNullOrEmpty(invoice.Nmi) ? line.Nmi : invoice.Nmi;
                        invoice.Checksum = string.IsNullOrEmpty(invoice.Checksum) ? line.Checksum : invoice.Checksum;
                        invoice.InvoiceLineItems.Add(line.Item);
                        file.InvoiceDetailRecordCount++;
                        break;
                }
            }
        }
        catch (AlsalioException e)
        {
            throw new ArgumentException(e.Message);
        }
        catch (IndexOutOfRangeException)
        {
            throw new ArgumentException("A row has fewer columns than its record type");
        }

        if (distributor == null)
            throw new ArgumentException("The file holds no invoice (020) record");
        file.DistributorId = distributor.DistributorId;
        file.Distributor = distributor;
        file.JurisdictionId = distributor.JurisdictionId;
        foreach (var invoice in file.InvoiceSummaries)
        {
            invoice.PeriodStart = invoice.InvoiceLineItems.Min(l => l.PeriodStart ?? l.ChargeDate);
            invoice.PeriodEnd = invoice.InvoiceLineItems.Max(l => l.PeriodEnd ?? l.ChargeDate);
            invoice.IsMdpInvoice = invoice.InvoiceLineItems.Any(l => l.RecordTypeId == (int)eTaldazaRecordType._541_Mdp_Charge);
        }
        file.TotalAmountExclGst = file.InvoiceSummaries.Sum(i => i.AmountExclGst);
        file.TotalGstPayable = file.InvoiceSummaries.Sum(i => i.GstPayable);
        file.TotalPayble = file.InvoiceSummaries.Sum(i => i.AmountInclGst);
        return file;
    }

    private static InvoiceSummary Invoice(TaldazaInvoiceSummaryProfileDto profile, eTaldazaJurisdictionCode? jurisdiction)
    {
        var invoice = (InvoiceSummary)new TaldazaInvoiceSummaryCreateDto
        {
            JurisdictionId = jurisdiction,
            Nmi = profile.Nmi,
            Checksum = profile.CheckSum,
            InvoiceNumber = profile.InvoiceNumber,
            UniqueInvoiceNumber = string.IsNullOrEmpty(profile.UniqueInvoiceNumber) ? profile.InvoiceNumber : profile.UniqueInvoiceNumber,
            InvoiceDate = Date(profile.InvoiceDate),
            DueDate = Date(profile.DueDate),
            DistributorAbn = profile.DistributorAbn,
            InvoiceType = profile.GstTaxInvoiceStatus,
            GstIndicator = profile.GstIndicator,
            AmountExclGst = Amount(profile.AmountExclGst),
            GstPayable = Amount(profile.AmountGst),
            AmountInclGst = Amount(profile.AmountInclGst),
            InvoiceSummaryStatusId = eTaldazaInvoiceStatus.New,
        };
        invoice.IsCredit = invoice.AmountInclGst < 0;
        return invoice;
    }

    private static (InvoiceLineItem Item, string InvoiceNumber, string Nmi, string Checksum) Line(
        string[] cols, eTaldazaJurisdictionCode? jurisdiction, Func<string, int> uomId)
    {
        var recordType = cols[0].Trim();
        if (recordType == "541")
        {
            var mdp = cols.To541TaldazaMdpChargeRecordProfile(jurisdiction);
            var mdpItem = (InvoiceLineItem)new InvoiceLineItemCreateDto
            {
                LineIdentifier = mdp.LineIdentifier,
                RecordTypeId = (int)eTaldazaRecordType._541_Mdp_Charge,
                OldInvoiceNumber = mdp.OldInvoiceNumber,
                TransactionDate = Date(mdp.TransactionDate),
                AdjustmentIndicator = mdp.AdjustmentIndicator,
                MeterSerialNumber = mdp.MeterSerialNumber,
                TariffCode = mdp.TariffCode,
                ReadType = mdp.ReadType,
                PeriodStart = Date(mdp.PeriodStart),
                PeriodEnd = Date(mdp.PeriodEnd),
                Description = mdp.Description,
                Quantity = Amount(mdp.Quantity),
                UomId = uomId(mdp.Uom?.Trim() ?? string.Empty),
                Rate = Amount(mdp.Rate),
                AmountExclGst = Amount(mdp.AmountExclGst),
                GstAmount = Amount(mdp.GstAmount),
                AmountInclGst = Amount(mdp.AmountExclGst) + Amount(mdp.GstAmount),
                GstIndicator = mdp.GstIndicator,
            };
            return (mdpItem, mdp.InvoiceNumber.Trim(), mdp.Nmi.Trim(), mdp.Checksum.Trim());
        }

        var line = recordType switch
        {
            "100" => cols.To100TaldazaChargeRecordProfile(jurisdiction),
            "200" => cols.To200TaldazaEventChargeProfile(jurisdiction),
            "400" => cols.To400TaldazaGslChargeProfile(jurisdiction),
            "600" => cols.To600PrescribeServiceChargeProfile(jurisdiction),
            "900" => cols.To900InterestChargeProfile(jurisdiction),
            _ => throw new ArgumentException($"Unknown record type {recordType}"),
        };
        var item = (InvoiceLineItem)new InvoiceLineItemCreateDto
        {
            LineIdentifier = line.LineIdentifier?.Trim() ?? string.Empty,
            RecordTypeId = int.Parse(recordType),
            OldInvoiceNumber = Text(line.OldInvoiceNumber),
            OldInvoiceLineIdentifier = Text(line.OldInvoiceLineIdentifier),
            OverdueInvoiceNumber = Text(line.OverdueInvoiceNumber),
            OverdueInvoiceDate = Date(line.OverdueInvoiceDate),
            TransactionDate = Date(line.TransactionDate),
            AdjustmentIndicator = Text(line.AdjustmentIndicator),
            AdjustmentReason = Text(line.AdjustmentReason),
            NetworkServiceOrderRef = Text(line.NetworkServiceOrderRef),
            RetailerServiceOrderRef = Text(line.RetailerServiceOrderRef),
            CompletionCode = Enum.TryParse<eTaldazaRecordCompletionCode>(line.CompletionCode?.Trim(), true, out var completion) ? completion : null,
            AfterHoursInd = line.AfterHoursInd?.Trim().ToUpperInvariant() switch
            {
                "Y" or "YES" or "1" => eAfterHourIndicator.Yes,
                "N" or "NO" or "0" => eAfterHourIndicator.No,
                _ => eAfterHourIndicator.Unknown,
            },
            NetworkRateCode = Text(line.NetworkRateCode),
            TariffCode = Text(line.TariffCode) ?? Text(line.NetworkRateCode),
            StepNumber = int.TryParse(line.StepNumber, out var step) ? step : null,
            TouClassId = int.TryParse(line.TouClass, out var touClass) ? touClass : null,
            ChargeDate = Date(line.ChargeDate),
            PeriodStart = Date(line.PeriodStart),
            PeriodEnd = Date(line.PeriodEnd),
            ReadType = Text(line.ReadType),
            Description = Text(line.Description),
            PrincipalAmount = Amount(line.PrincipalAmount),
            Quantity = Amount(line.Quantity),
            UomId = uomId(line.Uom?.Trim() ?? string.Empty),
            Rate = Amount(line.Rate),
            AmountExclGst = Amount(line.AmountExclGst),
            GstAmount = Amount(line.GstAmount),
            AmountInclGst = Amount(line.AmountExclGst) + Amount(line.GstAmount),
            GstIndicator = Text(line.GstIndicator),
        };
        return (item, line.InvoiceNumber.Trim(), line.Nmi.Trim(), line.Checksum.Trim());
    }

    private static string? Text(string? value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();

    private static readonly string[] DateFormats = ["yyyyMMdd", "yyyy-MM-dd", "dd/MM/yyyy", "yyyy/MM/dd"];

    private static DateOnly? Date(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null
        : DateOnly.TryParseExact(value.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date
        : throw new ArgumentException($"{value} is not a date");

    private static decimal Amount(string? value) =>
        string.IsNullOrWhiteSpace(value) ? 0
        : decimal.TryParse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) ? amount
        : throw new ArgumentException($"{value} is not a number");
}
