namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The settings of an org; a listing is always scoped to the org.
/// </summary>
public interface IOrgSetting
{
    Task<QueryResult<OrgSettingItemDto>> ListAsync(OrgSettingQueryDto queryRequest);
}
