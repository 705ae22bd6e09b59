/*
 * Gives access to a single label of one entity type, owned by the current user in the current
 * organisation, and manages which entity keys are its members. Each constructor builds a query
 * that narrows labels to that owner, organisation and type, plus either a name or an id. It also
 * builds a broader query over every label of the type in the organisation, used only for name
 * checks. Each operation runs the narrow query again, so it reads current data, and finishes with
 * its own SaveChangesAsync. UpdateAsync hands off to LabelService to create the label when none
 * matches.
 */
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using System;
using FluentValidation;

namespace BraroLio.Portal.Service.OrgServices
{
    public class LabelInstance : ILabelInstance
    {
        private readonly InternalContext _internalContext;
        private readonly string _labelEntityType;
        private readonly string _labelName;
        private readonly int _orgId;
        /// <summary>
        /// Filters by owner as well as organisation, type and name or id, and includes the owner's
        /// login and the members so that callers can read them from the loaded label.
        /// </summary>
        private readonly IQueryable<Label> _queryable;
        /// <summary>
        /// Not filtered by owner, so name checks compare against every user's labels of this type
        /// in the organisation.
        /// </summary>
        private readonly IQueryable<Label> _labelList;
        private readonly int _userId;

        public LabelInstance(InternalContext internalContext, string labelEntityType, string labelName)
        {
            _internalContext = internalContext;
            _labelEntityType = labelEntityType;
            _labelName = labelName;
            // The organisation and user ids are read once here; the queries below use these stored
            // values for the life of the instance.
            _orgId = _internalContext.EntityOrg.OrgId;
            _userId = _internalContext.UserItemDto.UserId;
            _queryable = _internalContext.CoreRepo.Labels.Items
                .Include(x => x.OwnerUser)
                .ThenInclude(x => x.Login)
                .Include(x => x.LabelMembers)
                .Where(x => x.OrgId == _orgId && x.LabelEntityTypeName == labelEntityType && x.LabelName == labelName && x.OwnerUserId == _userId);
            _labelList = _internalContext.CoreRepo.Labels.Items
                .Where(x => x.OrgId == _orgId && x.LabelEntityTypeName == labelEntityType);
        }

        public LabelInstance(InternalContext internalContext, string labelEntityType, int id)
        {
            _internalContext = internalContext;
            _labelEntityType = labelEntityType;
            _orgId = _internalContext.EntityOrg.OrgId;
            _userId = _internalContext.UserItemDto.UserId;
            _queryable = _internalContext.CoreRepo.Labels.Items
                .Include(x => x.OwnerUser)
                .ThenInclude(x => x.Login)
                .Include(x => x.LabelMembers)
                .Where(x => x.OrgId == _orgId && x.LabelEntityTypeName == labelEntityType && x.LabelId == id && x.OwnerUserId == _userId);
            _labelList = _internalContext.CoreRepo.Labels.Items
                .Where(x => x.OrgId == _orgId && x.LabelEntityTypeName == labelEntityType);
            // Runs a query at once, and First throws when the user owns no label with this id, so
            // a missing id fails at construction and not in a later call.
            _labelName = _queryable.Select(x => x.LabelName).First();
        }

        public async Task AddLabelToEntities(string[] Keys)
        {
            var label = await GetLabelAsync();
            var existsKeys = label.LabelMembers.Select(x => x.MemberKey).ToList();
            // Keys are lower-cased, then blanks and duplicates are dropped, e.g. ["A", "a", ""]
            // becomes ["a"].
            var newKeys = Keys.Select(x => x.ToLower())
                .Where(x => !string.IsNullOrEmpty(x))
                .Distinct()
                .ToList();
            // Any overlap rejects the whole request before anything is added, e.g. existing [x]
            // and request [X, y] give new keys [x, y] and overlap [x], so it throws and y is not
            // added either.
            var keys = existsKeys.Intersect(newKeys).ToArray();
            if (keys.Any())
            {
                throw new global::Common.Exceptions.AlsalioArgumentException($"The {label.LabelEntityTypeName} with key '{string.Join(",", keys)}' already exists in Label '{label.LabelName}'");
            }

            foreach (var key in newKeys)
            {
                var labelMember = new LabelMember()
                {
                    LabelId = label.LabelId,
                    MemberKey = key
                };
                _internalContext.CoreRepo.LabelMembers.Add(labelMember);
            }
            // All new members are saved in a single call.
            await _internalContext.CoreRepo.SaveChangesAsync();
        }

        public async Task<LabelDataDto> DataAsync()
        {
            var label = await GetLabelAsync();
            // Uses the explicit conversion defined from Label to LabelDataDto.
            return (LabelDataDto)label;
        }

        public async Task DeleteAsync()
        {
            // Same not-found rule as GetLabelAsync, written inline.
            var label = await _queryable.FirstOrDefaultAsync() ?? throw new AlsalioNotFoundException("Label not found");
            _internalContext.CoreRepo.Labels.Delete(label);
            await _internalContext.CoreRepo.SaveChangesAsync();
        }

        public async Task RemoveLabelFromEntities(string[] Keys)
        {
            var label = await GetLabelAsync();
            // Keys are lower-cased to match the form AddLabelToEntities stores; keys that are not
            // members match no row and are ignored.
            var memberKeys = Keys.Distinct().Select(x => x.ToLower()).ToArray();
            var labelMembers = await _internalContext.CoreRepo.LabelMembers.Items
                .Where(x => x.LabelId == label.LabelId && memberKeys.Contains(x.MemberKey))
                .ToListAsync();
            foreach (var labelMember in labelMembers)
            {
                _internalContext.CoreRepo.LabelMembers.Delete(labelMember);
            }
            await _internalContext.CoreRepo.SaveChangesAsync();
        }

        public async Task<LabelDataDto> UpdateAsync(LabelUpdateDto item)
        {
            new LabelUpdateDtoValidator().ValidateAndThrow(item);
            await LabelService.ValidateTypeName(_internalContext.CoreRepo.LabelEntityTypes.Items, _labelEntityType);
            // Unlike the other operations, a missing label is not an error here.
            var label = await _queryable.FirstOrDefaultAsync();
            // The new name is checked against the other labels, so an update that keeps the
            // current name is allowed.
            await LabelService.ValidateLabelName(label == null ? _labelList : _labelList.Where(x => x.LabelId != label.LabelId), item.LabelName);
            // With no existing label, missing fields fall back, e.g. a null name and description
            // with constructor name "urgent" give name "urgent" and description "urgent".
            if (label == null)
            {
                var createItem = new LabelCreateDto
                {
                    LabelName = item.LabelName ?? _labelName,
                    LabelDescription = item.LabelDescription ?? item.LabelName ?? _labelName,
                    Colour = "#000000"
                };
                // Creation goes through LabelService so its validation, ownership fields and
                // read-back apply.
                return await new LabelService(_internalContext, _labelEntityType).CreateAsync(createItem);
            }
            item.ApplyTo(label);
            label.LastModified = DateTime.UtcNow;
            _internalContext.CoreRepo.Labels.Update(label);
            await _internalContext.CoreRepo.SaveChangesAsync();
            return (LabelDataDto)label;
        }

        /// <summary>
        /// Shared lookup for adding and removing members and for DataAsync; it throws a not-found
        /// error when the label is missing.
        /// </summary>
        private async Task<Label> GetLabelAsync()
        {
            return await _queryable.FirstOrDefaultAsync() ?? throw new AlsalioNotFoundException("Label not found");
        }
    }
}
