/*
 * Lists the current organisation's sites, optionally filtered by labels, and attaches each
 * returned site's label names and colours. ListAsync first turns the label filter strings into a
 * set of site member keys, using AddPartial to intersect the sets. It then asks the organisation's
 * site listing for matching sites and loads their labels in batches of 100 site codes. The
 * indexers create a SiteInstanceService that shares this service's internal context.
 */
using System.Text.Json.Nodes;
using Dapper;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using Microsoft.EntityFrameworkCore;

namespace BraroLio.Portal.Service.OrgServices;

public class SiteService : ISite, IEntity<ISiteInstance, SiteDataDto, SiteUpdateDto, SiteQueryDto, SiteItemDto>
{
    private readonly InternalContext _internalContext;

    internal SiteService(InternalContext internalContext)
    {
        _internalContext = internalContext;
    }

    public ISiteInstance this[string name] => new SiteInstanceService(name, _internalContext);
    /// <summary>
    /// The id is turned into a string, so this[5] builds the same instance as this["5"].
    /// </summary>
    public ISiteInstance this[int id] => new SiteInstanceService(id.ToString(), _internalContext);

    public async Task<QueryResult<SiteItemDto>> ListAsync(SiteQueryDto? queryRequest)
    {
        // A null request is treated as a default query.
        queryRequest ??= new SiteQueryDto();
        var labelKeysQuery = Array.Empty<string>();
        if (queryRequest.Labels?.Any() == true)
        {
            IEnumerable<string>? labelKeysQueryX = null;
            // Each non-blank entry is one filter group, and the groups are intersected. Within a
            // group, comma-separated names match a site that has any one of them. For example,
            // ["a,b", "c"] keeps keys labelled a or b that are also labelled c.
            foreach (var labelsPart in queryRequest.Labels.Where(x=>!string.IsNullOrWhiteSpace(x)))
            {
                var labels = labelsPart.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                // An entry such as "," splits into no names, so neither branch runs and that entry
                // adds nothing to the filter.
                if (labels.Length == 1)
                {
                    var partialLabelKeysQuery = (await _internalContext.CoreRepo.LabelMembers.Items
                        .Include(i => i.Label)
                        .Where(i => i.Label.LabelEntityTypeName == "Site" &&
                                    i.Label.OrgId == _internalContext.EntityOrg.OrgId &&
                                    i.Label.LabelName.Equals(labels[0]))
                        .Select(x => x.MemberKey)
                        .ToListAsync());
                    labelKeysQueryX = AddPartial(labelKeysQueryX, partialLabelKeysQuery);
                }
                else if (labels.Length > 1)
                {
                    var partialLabelKeysQuery = (await _internalContext.CoreRepo.LabelMembers.Items
                        .Include(i => i.Label)
                        .Where(i => i.Label.LabelEntityTypeName == "Site" &&
                                    i.Label.OrgId == _internalContext.EntityOrg.OrgId &&
                                    labels.Contains(i.Label.LabelName))
                        .Select(x => x.MemberKey)
                        .ToListAsync());
                    labelKeysQueryX = AddPartial(labelKeysQueryX, partialLabelKeysQuery);
                }
            }

            // The set stays null only when no entry produced any label names; labelKeysQuery then
            // stays empty. A filter that matched nothing returns an empty first page without
            // querying sites.
            if (labelKeysQueryX != null)
            {
                labelKeysQuery = labelKeysQueryX.Distinct().ToArray();
                if (labelKeysQuery.Length == 0)
                    return new QueryResult<SiteItemDto>()
                    {
                        PageSize = queryRequest.PageSize,
                        PageNum = 1,
                        TotalCount = 0
                    };
            }
        }
        
        var dtos = await _internalContext.OrgService.Site.ListAsync(queryRequest, labelKeysQuery);
        if(dtos.Items.Any())
        {
            // Codes are lowercased to match the lowercased member keys. They are split into
            // batches of 100 to keep each Contains list small.
            var siteCodes = dtos.Items.Select(i => i.SiteCode.ToLower()).Distinct().ToList();
            var chunks = siteCodes.Chunk(100);
            foreach (var chunk in chunks)
            {
                var results = await (from label in _internalContext.CoreRepo.Labels.Items
                            .Include(x => x.OwnerUser)
                            .ThenInclude(x => x.Login)
                        join member in _internalContext.CoreRepo.LabelMembers.Items
                            on label.LabelId equals member.LabelId
                        where label.LabelEntityTypeName == "Site" &&
                              label.OrgId == _internalContext.EntityOrg.OrgId &&
                              chunk.Contains(member.MemberKey.ToLower())
                        select new
                        {
                            // The key is lowercased here so that the == comparison against the
                            // lowercase chunk codes below matches.
                            MemberKey = member.MemberKey.ToLower(),
                            label.Colour,
                            label.LabelName,
                            label.LabelDescription,
                            label.LabelId
                        })
                    .Distinct()
                    .ToListAsync();
                if (results.Any())
                {
                    foreach (var siteCode in chunk)
                    {
                        // Matching ignores case, and every item that shares a code gets the same
                        // labels.
                        foreach (var item in dtos.Items.Where(i =>
                                     i.SiteCode.Equals(siteCode, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            var labels = results.Where(i => i.MemberKey == siteCode).Select(i => new LabelItemDto()
                            {
                                LabelColor = i.Colour,
                                LabelName = i.LabelName
                            }).Distinct().ToList();
                            // An item with no matching labels keeps whatever Labels it already
                            // had.
                            if (labels.Count != 0)
                            {
                                item.Labels = labels;
                            }
                        }
                    }
                }
            }
        }
        return dtos;
    }

    /// <summary>
    /// The first call takes the partial keys as they are, and each later call intersects with them.
    /// The intersection runs lazily and is only evaluated by the Distinct().ToArray() in ListAsync.
    /// </summary>
    private static IEnumerable<string>? AddPartial(IEnumerable<string>? labelKeysQuery, IEnumerable<string> partialLabelKeysQuery)
    {
        if (labelKeysQuery == null)
        {
            labelKeysQuery = partialLabelKeysQuery;
        }
        else
        {
            labelKeysQuery = labelKeysQuery.Intersect(partialLabelKeysQuery);
        }

        return labelKeysQuery;
    }

    public async Task<QueryResult<SiteItemDto>> ListAsync()
    {
        // The cast selects the overload that takes a nullable query, which then falls back to a
        // default query.
        return await ListAsync((SiteQueryDto?)null);
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(SiteQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(SiteQueryDto query, string? format) => throw new NotImplementedException();
    public Task<SiteDataDto> CreateAsync(SiteUpdateDto item) => throw new NotImplementedException();
    /// <summary>
    /// Reports the entity name "Site", the same name the label queries filter on.
    /// </summary>
    public MetaData Info() => new() { EntityName = "Site" };
}
