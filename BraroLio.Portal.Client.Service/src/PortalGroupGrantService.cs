/*
 * Grant collection scoped to one group within an organisation. It reuses the shared entity client
 * base and overrides the API path so that it points at that group's grants.
 */
using Common.Interfaces;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalGroupGrantService : ClientEntityService<GrantDataDto, GrantUpdateDto, GrantUpdateDtoValidator, 
    GrantUpdateDto, GrantUpdateDtoValidator, GrantQueryDto, GrantQueryRequestValidator, GrantItemDto>, IGrant
{
    private readonly int? _groupId;
    public PortalGroupGrantService(IHttpClientService httpClient, string orgCode, int groupId) : 
        base(httpClient, orgCode)
    {
        _groupId = groupId;
    }

    public IGrantInstance this[string name] => throw new NotImplementedException();
    public IGrantInstance this[int id] => throw new NotImplementedException();

    public override string EntityName => "grant";
    /// <summary>
    /// Org "org1" and group 4 give "api/org/org1/Group/4/grants". The group id is not
    /// range-checked, so 0 yields "api/org/org1/Group/0/grants".
    /// </summary>
    public override string Api => $"api/org/{_orgCode}/Group/{_groupId}/grants";
    public Task CreateBulkAsync(List<GrantUpdateDto> items)
    {
        throw new NotImplementedException();
    }

    public Task DeleteBulkAsync(List<int> items)
    {
        throw new NotImplementedException();
    }
}
