/*
 * Lists org settings matching a query and loads one org's email and SMS settings by code.
 */
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgDbSettings;

public interface IOrgSettingFinder
{
    Task<QueryResult<OrgSettingItemDto>> ListAsync(OrgSettingQueryDto queryDto);

    Task<EmailSettings> EmailSettingsAsync(string orgCode);

    Task<SMSSettings> SMSSettingsAsync(string orgCode);
}
