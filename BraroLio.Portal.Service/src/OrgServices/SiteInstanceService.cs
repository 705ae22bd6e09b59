/*
 * Serves one site, named by a reference string, within the organisation taken from a shared
 * internal context. Reading the site's data and changing its labels first check the org service's
 * view permission for that reference and throw an access-denied exception if it fails. Site data
 * comes from the org service, with the org's "Site" labels that contain this site added to it.
 * Labels are matched to the site by its reference in lower case, so reads and writes use the same
 * member key. Accounts, service requests, histories, delete and update all throw
 * NotSupportedException.
 */
using Common.Exceptions;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.PlatformServices;

namespace BraroLio.Portal.Service.OrgServices;

public class SiteInstanceService : ISiteInstance
{
    private readonly InternalContext _internalContext;
    private readonly string _reference;

    private readonly int _orgId;
    private readonly int _userId;
    /// <summary>
    /// Each access builds a new LabelService scoped to the "Site" entity type.
    /// </summary>
    public ILabel SiteLabel => new LabelService(_internalContext, "Site");

    internal SiteInstanceService(string reference, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _reference = reference;

        // extract org id
        _orgId = _internalContext.EntityOrg.OrgId;
        _userId = _internalContext.UserItemDto.UserId;
    }


    public IAccount Accounts => throw new NotSupportedException();


    public IMeterData MeterData => new MeterData(_internalContext, MeterDataSource.FromSite, _reference);

    public IServiceRequest ServiceRequests
    {
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    public ISiteHistory SiteHistories
    {
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    public async Task<SiteDataDto> DataAsync()
    {
        if (!_internalContext.OrgService.CanViewSite(_reference))
            throw new AlsalioAccessDeniedException();
        var siteData = await _internalContext.OrgService.Site[_reference].DataAsync();
        // Joins labels to their members and keeps "Site" labels of this org whose member key
        // equals the lowercased reference, so a reference "ABC-1" matches the stored key "abc-1".
        var query = _internalContext.CoreRepo.Labels.Items.Include(x => x.OwnerUser)
            .ThenInclude(x => x.Login)
            .Join(_internalContext.CoreRepo.LabelMembers.Items, labels => labels.LabelId, members => members.LabelId,
                (labels, members) => new
                {
                    labels,
                    members
                }).Where(x =>
                x.labels.LabelEntityTypeName == "Site" &&
                x.labels.OrgId == _orgId &&
                x.members.MemberKey == _reference.ToLower());


        // The matching labels are projected into LabelItemDto values and appended to the site data
        // returned by the org service.
        siteData.Labels.AddRange(await LabelItemDto.Select(query.Select(x => x.labels))
            .ToListAsync());
        return siteData;
    }

    public Task DeleteAsync()
    {
        throw new NotSupportedException();
    }

    public Task<SiteDataDto> UpdateAsync(SiteUpdateDto item)
    {
        throw new NotSupportedException();
    }

    async Task ILabelSupportedEntityInstance<SiteDataDto>.AddLabel(LabelItemDto labelDto)
    {
        if (!_internalContext.OrgService.CanViewSite(_reference))
            throw new AlsalioAccessDeniedException();

        // Looks for an existing label with the same name, entity type and org, so adding a known
        // name reuses that label rather than creating another.
        var label = await _internalContext.CoreRepo.Labels.Items.FirstOrDefaultAsync(x =>
            x.LabelName == labelDto.LabelName && x.LabelEntityTypeName == "Site" && x.OrgId == _orgId);

        var labelId = 0;
        if (label == null)
        {
            // A missing label is created with its name also used as its description and marked as
            // not read-only.
            var info = await SiteLabel.CreateAsync(new LabelCreateDto
            {
                Colour = labelDto.LabelColor,
                LabelName = labelDto.LabelName,
                LabelDescription = labelDto.LabelName,
                ReadOnlyLabel = false

            });
            labelId = info.LabelID;
        }
        else
            labelId = label.LabelId;


        var labelMemberExists = await _internalContext.CoreRepo.LabelMembers.Items.AnyAsync(x => x.LabelId == labelId &&
            x.MemberKey == _reference.ToLower()
        );

        // The site already belongs to this label, so the method returns without saving anything.
        if (labelMemberExists)
            return;


        var labelMember = new LabelMember
        {
            LabelId = labelId,
            MemberKey = _reference.ToLower()
        };
        _internalContext.CoreRepo.LabelMembers.Add(labelMember);

        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    async Task ILabelSupportedEntityInstance<SiteDataDto>.DeleteLabel(string labelValue)
    {
        if (!_internalContext.OrgService.CanViewSite(_reference))
            throw new AlsalioAccessDeniedException();

        // Collects every member row linking this site to labels with the given name; if none
        // match, the save below has nothing to delete.
        var labelMembers = await _internalContext.CoreRepo.Labels.Items.Join(
                _internalContext.CoreRepo.LabelMembers.Items, labels => labels.LabelId, members => members.LabelId,
                (labels, members) => new { labels, members })
            .Where(x =>
                x.labels.LabelName == labelValue && x.labels.LabelEntityTypeName == "Site" && x.labels.OrgId == _orgId &&
                x.members.MemberKey == _reference.ToLower()).Select(x => x.members)
            .ToListAsync();

        foreach (var labelMember in labelMembers) _internalContext.CoreRepo.LabelMembers.Delete(labelMember);

        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    public async Task<DiagramDto> GetDiagram()
    {
        // Delegates to the org service's site, passing the context's storage.
        return await _internalContext.OrgService.Site[_reference].GetDiagram(_internalContext.Storage);
    }
}
