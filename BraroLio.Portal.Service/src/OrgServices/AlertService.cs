/*
 * Stores, lists and looks up purchase alerts for the signed-in login through the shared
 * InternalContext, whose repository and current login every method relies on. Creation saves the
 * alert first, then links user groups to its new id, then reads it back through the indexer. The
 * related-data query collects the distinct contract creators and product periods of one purchase
 * group.
 */
#region

using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;

#endregion

namespace BraroLio.Portal.Service.OrgServices;

public class AlertService : IAlert
{
    private InternalContext? _internalContext;

    public AlertService(InternalContext internalContext)
    {
        _internalContext = internalContext;
    }

    /// <summary>
    /// Builds a fresh instance object on each access, passing the shared context. No database
    /// lookup happens here, so an unknown id only surfaces when the instance is used.
    /// </summary>
    public IAlertInstance this[int id] => new AlertInstanceService(id, _internalContext!);


    public async Task<AlertDataDto> CreateAsync(AlertCreateDto item)
    {
        // The owner is always the current login, not a value from the request. A missing expiry
        // date becomes the type's default value.
        var alert = new Alert
        {
            PurchaseGroupId = item.PurchaseGroupId,
            ProductPeriodId = item.ProductPeriodId,
            AlertTypeId = item.AlertTypeId,
            DeliveryMethodTypeId = item.DeliveryMethodTypeId,
            AlertValue = item.AlertValue,
            UserLoginId = _internalContext!.EntityLogin!.LoginId,
            AlertConditionTypeId = item.AlertConditionTypeId,
            ExpiryDate = item.ExpiryDate.GetValueOrDefault()
        };

        _internalContext.CoreRepo.Alerts.Add(alert);
        // This first save is needed so the database assigns alert.Id before the UserAlert rows
        // below reference it.
        await _internalContext.CoreRepo.SaveChangesAsync();

        foreach (var userGroup in item.UserGroups)
        {
            var userAlert = new UserAlert
            {
                AlertId = alert.Id,
                UserGroupId = userGroup.UserLoginId
            };
            _internalContext.CoreRepo.UserAlerts.Add(userAlert);
        }

        // All user-group links are written in one second save. An empty UserGroups list leaves the
        // alert with no links.
        await _internalContext.CoreRepo.SaveChangesAsync();

        // The result comes from the same read path as a normal lookup, so it reflects what was
        // actually stored.
        return await this[alert.Id].DataAsync();
    }

    public async Task<RelatedAlert> GetRelatedAlertAsync(int ppGroupId)
    {
        // Grouping contracts by creator login yields each creator once, however many contracts
        // they made in the group.
        var userGroups = await (from x in _internalContext!.CoreRepo.PurchaseContracts.Items.AsNoTracking()
            where x.PurchaseGroupId == ppGroupId
            group x by new
            {
                x.CreatedByLogin.LoginId, x.CreatedByLogin.UserName
            }
            into g
            select new UserGroup
            {
                UserLoginId = g.Key.LoginId,
                UserLoginName = g.Key.UserName
            }).ToListAsync();


        // Grouping periods by product period yields each period once, even when several contracts
        // share it.
        var prodPeriods = await (from x in _internalContext!.CoreRepo.PurchaseContractPeriods.Items.AsNoTracking()
            where x.PurchaseContract.PurchaseGroup.PurchaseGroupId == ppGroupId
            group x by new
            {
                x.ProductPeriodId, x.ProductPeriod.PeriodCode
            }
            into g
            select new PpTranch
            {
                ProductPeriodId = g.Key.ProductPeriodId,
                ProductCode = g.Key.PeriodCode
            }).ToListAsync();

        return new RelatedAlert
        {
            PpTranches = prodPeriods,
            UserGroups = userGroups
        };
    }

    public async Task<QueryResult<AlertItemDto>> ListAsync(AlertQueryDto alertQueryDto)
    {
        var res = new AlertItemDto();
        // Only alerts owned by the current login are returned, newest first.
        var alerts = await (from x in _internalContext!.CoreRepo.Alerts.Items.AsNoTracking()
            where x.UserLoginId == _internalContext.EntityLogin!.LoginId
            select new AlertDataDto
            {
                AlertId = x.Id,
                CreatedDate = x.CreatedUtc,
                AlertType = x.AlertTypeId.ToString(),
                DeliveryMethod = x.DeliveryMethodTypeId.ToString(),
                PpGroup = x.PurchaseGroup.PurchaseGroupName
            }).OrderByDescending(x => x.CreatedDate).ToListAsync();

        res.Alerts = alerts;
        // All alerts sit inside one AlertItemDto, so Items holds exactly one element, even when
        // there are no alerts.
        return new QueryResult<AlertItemDto>
        {
            Items = new List<AlertItemDto>
            {
                res
            }
        };
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(AlertQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(AlertQueryDto query, string? format) => throw new NotImplementedException();
    public IAlertInstance this[string name] => throw new NotSupportedException();
    /// <summary>
    /// Delegates with an empty query object.
    /// </summary>
    public Task<QueryResult<AlertItemDto>> ListAsync() => ListAsync(new AlertQueryDto());
    public MetaData Info() => new() { EntityName = "Alert" };
}
