/*
 * Lists and creates labels of one entity type that belong to the current user in the current
 * organisation, and hands out LabelInstance objects for working on a single label. The constructor
 * builds one untracked query, with owner and login included, that the listings and the create
 * checks start from. Creation validates the request, permissions, name uniqueness and entity type,
 * saves the label, then reads it back through the name indexer. Listing maps labels to
 * LabelItemDto, applies optional owner and text filters, optionally counts, then sorts by a string
 * and pages.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Common;
using System;
using System.Linq.Dynamic.Core;
using Common.Exceptions;
using FluentValidation;

namespace BraroLio.Portal.Service.OrgServices
{
    public class LabelService : ILabel
    {
        private readonly InternalContext _internalContext;
        private readonly string _labelEntityType;
        private readonly IQueryable<Label> _labelList;
        private readonly int _orgId;
        private readonly int _userId;

        public LabelService(InternalContext internalContext, string labelEntityType)
        {
            _internalContext = internalContext;
            _labelEntityType = labelEntityType;
            _orgId = _internalContext.EntityOrg.OrgId;
            _userId = _internalContext.UserItemDto.UserId;
            // Labels read through this no-tracking query are not tracked by the context, so
            // changes to them would not be saved; writes go through the repository instead.
            _labelList = internalContext.CoreRepo.Labels.Items
            .AsNoTracking()
            .Include(x => x.OwnerUser)
            .ThenInclude(x => x.Login)
            .Where(x => x.LabelEntityTypeName == labelEntityType && x.OrgId == _orgId && x.OwnerUserId == _userId);
        }

        public async Task<LabelDataDto> CreateAsync(LabelCreateDto item)
        {
            new LabelCreateDtoValidator().ValidateAndThrow(item);
            _internalContext.ValidatePermissions();
            // Only this owner's labels are checked here, while LabelInstance.UpdateAsync checks
            // the labels of every owner of the type.
            await ValidateLabelName(_labelList, item.LabelName);
            if (await _labelList.AnyAsync(x => x.LabelName == item.LabelName))
            {
                throw new AlsalioArgumentException($"Label with '{item.LabelName}' already exists");
            }

            await ValidateTypeName(_internalContext.CoreRepo.LabelEntityTypes.Items, _labelEntityType);

            // Organisation, owner and type come from the context, not the request.
            var newLabel = new Label
            {
                OrgId = _orgId,
                OwnerUserId = _userId,
                LabelEntityTypeName = _labelEntityType
            };
            item.ApplyTo(newLabel);
            _internalContext.CoreRepo.Labels.Add(newLabel);
            await _internalContext.CoreRepo.SaveChangesAsync();
            // Reads the label back through a new LabelInstance found by name, so the result comes
            // from the database with owner and members included.
            return await this[newLabel.LabelName].DataAsync();
        }

        /// <summary>
        /// Static so LabelInstance can reuse it; the caller supplies the entity types to search.
        /// </summary>
        public static async Task ValidateTypeName(IQueryable<LabelEntityType> items, string typeName)
        {
            if (!await items.AnyAsync(x => x.LabelEntityTypeName == typeName))
            {
                throw new AlsalioArgumentException($"The type '{typeName}' does not exists in the system.");
            }
        }

        /// <summary>
        /// Static and query-based, so each caller decides which labels count as conflicts.
        /// </summary>
        public static async Task ValidateLabelName(IQueryable<Label> items, string newLabelName)
        {
            if (await items.AnyAsync(x => x.LabelName == newLabelName))
            {
                throw new AlsalioArgumentException($"The label '{newLabelName}' already exists.");
            }
        }

        public Task<PortalFileDataDto> DownLoadAsync()
        {
            throw new NotImplementedException();
        }

        public Task<PortalFileDataDto> DownLoadAsync(LabelQueryDto query)
        {
            throw new NotImplementedException();
        }

        public Task<PortalFileDataDto> DownLoadAsync(LabelQueryDto query, string format)
        {
            throw new NotImplementedException();
        }

        public MetaData Info()
        {
            return new MetaData()
            {
                EntityName = "Label",
                FileFormats = Array.Empty<string>()
            };
        }

        public async Task<QueryResult<LabelItemDto>> ListAsync(LabelQueryDto queryRequest)
        {
            // A null query means the defaults of a new LabelQueryDto.
            if (queryRequest == null)
            {
                queryRequest = new LabelQueryDto();
            }
            var result = new QueryResult<LabelItemDto>()
            {
                PageSize = queryRequest.PageSize,
                PageNum = queryRequest.PageNum
            };
            _internalContext.ValidatePermissions();
            var unFiltered = LabelItemDto.Select(_labelList);

            var filtered = ApplyFilter(unFiltered, queryRequest);
            // NoCount skips the count query and CountOnly returns without items; with both set,
            // neither a count nor items are loaded.
            if (!queryRequest.NoCount)
            {
                result.TotalCount = await filtered.CountAsync();
            }

            if (queryRequest.CountOnly)
            {
                return result;
            }

            // The sort string is parsed at run time by System.Linq.Dynamic.Core, so it must name a
            // LabelItemDto member; a blank string falls back to LabelName.
            var sql = filtered.OrderBy(string.IsNullOrWhiteSpace(queryRequest.OrderBy) ? "LabelName" : queryRequest.OrderBy)
                .Skip(result.Skip())
                .Take(result.Take());
            result.Items = await sql.ToListAsync();
            return result;
        }

        public async Task<QueryResult<LabelItemDto>> ListAsync()
        {
            // No filter, sort or paging; PageSize int.MaxValue marks the single page as holding
            // everything.
            var sql = LabelItemDto.Select(_labelList);
            var result = new QueryResult<LabelItemDto>()
            {
                PageNum = 1,
                PageSize = int.MaxValue,
                Items = await sql.ToListAsync()
            };
            return result;
        }

        internal static IQueryable<LabelItemDto> ApplyFilter(IQueryable<LabelItemDto> source, LabelQueryDto query)
        {
            if (!string.IsNullOrWhiteSpace(query.OwnerName))
            {
                // Matches any part of the owner's user name.
                source = source.Where(x => x.OwnerUserName.Contains(query.OwnerName));
            }

            if (!string.IsNullOrEmpty(query.Search))
            {
                // The search text is lowered once; descriptions are lowered in the query, while
                // names are compared as stored.
                var search = query.Search.ToLowerInvariant();
                source = source.Where(x => x.LabelDescription.ToLower().Contains(search) || x.LabelName.Contains(search));
            }

            return source;
        }

        /// <summary>
        /// Each access builds a new instance; the id form runs its lookup immediately and throws if
        /// the id is not found.
        /// </summary>
        public ILabelInstance this[string name] => new LabelInstance(_internalContext, _labelEntityType, name);

        public ILabelInstance this[int id] => new LabelInstance(_internalContext, _labelEntityType, id);
    }
}
