// STAND-IN (Taldaza back end, see TaldazaRepo.cs): network-invoice files, as Taldaza.FrontEnd's ITaldazaFile calls them.
using System.Text;
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Stubs.Taldaza.Controllers;

[Route("api/org/{org}/taldaza/file")]
public class FileController : TaldazaControllerBase
{
    /// <summary>
    /// Reads the uploaded CSV (base64) into an invoice file with its invoices and lines, kept under a
    /// file record of the org, and stores the file (container "taldaza", "{org}/incoming"). An invoice
    /// already loaded (same number and NMI) refuses the file.
    /// </summary>
    [HttpPost("upload")]
    public async Task<TaldazaFileDataDto> Upload(string org, TaldazaFileUploadDto upload)
    {
        await new TaldazaFileUploadDtoValidator().ValidateAndThrowAsync(upload);
        var orgId = await OrgId(org);
        string text;
        try
        {
            text = Encoding.UTF8.GetString(Convert.FromBase64String(upload.FileData!));
        }
        catch (FormatException)
        {
            throw new ArgumentException("The file data is not base64");
        }

        var distributors = await Repo.Distributors.Where(d => d.OrgId == orgId).ToListAsync();
        var units = await Repo.UnitsOfMeasure.ToListAsync();
        var invoiceFile = NetworkInvoiceFile.Read(text,
            abn => distributors.FirstOrDefault(d => Digits(d.Abn) == Digits(abn) && Digits(abn).Length > 0),
            uom => Unit(units, uom).UomId);

        foreach (var invoice in invoiceFile.InvoiceSummaries)
        {
            if (await Repo.InvoiceSummaries.AnyAsync(i => i.OrgId == orgId && i.InvoiceNumber == invoice.InvoiceNumber && i.Nmi == invoice.Nmi))
                throw new ArgumentException($"Invoice {invoice.InvoiceNumber} of NMI {invoice.Nmi} is already loaded");
            invoice.OrgId = orgId;
            foreach (var line in invoice.InvoiceLineItems)
                line.OrgId = orgId;
        }

        var now = DateTime.UtcNow;
        var file = new TaldazaFile
        {
            FileName = Path.GetFileName(upload.FileName!),
            Container = "taldaza",
            FileLocation = $"{org}/incoming",
            IsError = false,
            CreatedOnUtc = now,
            ModifiedOnUtc = now,
            OrgId = orgId,
        };
        invoiceFile.FileName = upload.FileName;
        invoiceFile.FileSourceId = (int)upload.Source;
        invoiceFile.ReceivedAtUtc = now;
        invoiceFile.ProcessedAtUtc = now;
        invoiceFile.OrgId = orgId;
        file.InvoiceFiles.Add(invoiceFile);
        await Storage.UploadBytesAsync(file.Container, $"{file.FileLocation}/{file.FileName}", Convert.FromBase64String(upload.FileData!));
        Repo.Files.Add(file);
        await Repo.SaveChangesAsync();
        return (TaldazaFileDataDto)file;
    }

    [HttpGet]
    public async Task<QueryResult<TaldazaFileItemDto>> List(string org, [FromQuery] TaldazaFileQueryDto query)
    {
        await new TaldazaFileQueryRequestValidator().ValidateAndThrowAsync(query);
        var orgId = await OrgId(org);
        var files = await Repo.Files.Where(f => f.OrgId == orgId)
            .Include(f => f.InvoiceFiles).ThenInclude(f => f.InvoiceSummaries)
            .AsNoTracking().ToListAsync();
        var items = FileItems(files);
        return Page(items.Where(f =>
            (query.FileIds.Count == 0 || query.FileIds.Contains(f.FileId))
            && (string.IsNullOrEmpty(query.FileName) || f.FileName == query.FileName)
            && Matches(query.Search, f.FileName, f.FileType)), query);
    }

    [HttpGet("{id:int}")]
    public async Task<TaldazaFileDataDto> Data(string org, int id)
    {
        var orgId = await OrgId(org);
        var file = await Repo.Files.Where(f => f.OrgId == orgId && f.FileId == id)
                       .Include(f => f.InvoiceFiles).ThenInclude(f => f.Distributor)
                       .Include(f => f.InvoiceFiles).ThenInclude(f => f.InvoiceSummaries).ThenInclude(i => i.InvoiceLineItems).ThenInclude(l => l.Uom)
                       .AsSplitQuery().AsNoTracking().FirstOrDefaultAsync()
                   ?? throw new AlsalioNotFoundException($"File {id} not found");
        return (TaldazaFileDataDto)file;
    }

    private static string Digits(string? abn) => new((abn ?? string.Empty).Where(char.IsDigit).ToArray());

    /// <summary>
    /// The unit of that name, added to the store's units when it is new.
    /// </summary>
    private UnitOfMeasure Unit(List<UnitOfMeasure> units, string name)
    {
        var unit = units.FirstOrDefault(u => string.Equals(u.Description, name, StringComparison.OrdinalIgnoreCase));
        if (unit != null)
            return unit;
        unit = new UnitOfMeasure { Description = name.ToUpperInvariant() };
        Repo.UnitsOfMeasure.Add(unit);
        Repo.SaveChanges();
        units.Add(unit);
        return unit;
    }
}
