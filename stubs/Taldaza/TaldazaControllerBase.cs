// STAND-IN (Taldaza back end, see TaldazaRepo.cs): what its controllers share.
using System.Linq.Dynamic.Core;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Common.Exceptions;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Stubs.Taldaza;

/// <summary>
/// Base of the controllers under api/org/{org}/taldaza: the store, the org's id (the portal org of
/// that code), answers with enums as names, and paging of a query as Taldaza.FrontEnd's grids ask for it.
/// </summary>
[ApiController]
[Authorize]
[TaldazaJson]
public abstract class TaldazaControllerBase : ControllerBase
{
    protected TaldazaRepo Repo => HttpContext.RequestServices.GetRequiredService<TaldazaRepo>();

    /// <summary>The portal's storage, where the stand-in keeps its incoming and outgoing files.</summary>
    protected IStorageProvider Storage => HttpContext.RequestServices.GetRequiredService<IStorageProvider>();

    /// <summary>The files' list items, each with the address its stored file is downloaded from.</summary>
    protected List<TaldazaFileItemDto> FileItems(IEnumerable<TaldazaFile> files)
    {
        var items = TaldazaFileItemDto.Select(files.AsQueryable()).ToList();
        items.ForEach(f => f.DownloadUrl = Storage.GenerateAccessUrl(f.Container, $"{f.FileLocation}/{f.FileName}"));
        return items;
    }

    protected async Task<int> OrgId(string org)
    {
        var orgs = HttpContext.RequestServices.GetRequiredService<ICoreRepo>().Orgs.Items;
        var orgId = await orgs.Where(o => o.OrgCode == org).Select(o => o.OrgId).FirstOrDefaultAsync();
        return orgId > 0 ? orgId : throw new AlsalioNotFoundException($"Org {org} not found");
    }

    protected string UserName => User.FindFirst("name")?.Value ?? User.FindFirst("email")?.Value ?? "unknown";

    /// <summary>
    /// One page of the items, in the query's order (dynamic "Field DIR, ..." on the item's properties).
    /// </summary>
    protected static QueryResult<T> Page<T>(IEnumerable<T> items, QueryRequest query)
    {
        var ordered = items.AsQueryable();
        if (!string.IsNullOrWhiteSpace(query.OrderBy))
            ordered = ordered.OrderBy(query.OrderBy);
        var all = ordered.ToList();
        var result = new QueryResult<T>(query) { TotalCount = all.Count };
        result.Items = all.Skip(result.Skip()).Take(result.Take()).ToList();
        return result;
    }

    /// <summary>
    /// Whether the text holds the search (case aside); an empty search matches everything.
    /// </summary>
    protected static bool Matches(string? search, params string?[] texts) =>
        string.IsNullOrWhiteSpace(search) ||
        search.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Any(s => texts.Any(t => t != null && t.Contains(s, StringComparison.OrdinalIgnoreCase)));
}

/// <summary>
/// Writes the answers as Taldaza.FrontEnd's client reads them: web names, enums as their names.
/// </summary>
public class TaldazaJsonAttribute : ResultFilterAttribute
{
    private static readonly SystemTextJsonOutputFormatter Formatter =
        new(new JsonSerializerOptions(JsonExtensions.DefaultJsonOption) { TypeInfoResolver = new DefaultJsonTypeInfoResolver() });

    public override void OnResultExecuting(ResultExecutingContext context)
    {
        if (context.Result is ObjectResult result)
            result.Formatters.Add(Formatter);
    }
}
