/*
 * Lists and looks up the groups of one organisation. ListAsync extends the base query string with
 * indexed group-id filters and sends a GET to the group route. The two indexers hand out a
 * PortalGroupInstanceService keyed by name or by id.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    public class PortalGroupService : ClientEntityService<
        GroupDataDto,
        GroupUpdateDto,
        GroupUpdateDtoValidator,
        GroupUpdateDto,
        GroupUpdateDtoValidator,
        GroupQueryDto,
        GroupQueryRequestValidator,
        GroupItemDto>, IGroup
    {
        public PortalGroupService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
        {
        }
        public override string EntityName => "group";
        public override async Task<QueryResult<GroupItemDto>> ListAsync(GroupQueryDto queryRequest)
        {
            // A null queryRequest leaves query null, so the request then goes to the bare
            // "/api/org/{org}/Group" route with no query string.
            var query = queryRequest?.ReadQueryRequest();
            if (queryRequest?.GroupIdList is not null)
            {
                // Each id becomes its own indexed parameter. For example, [4, 9] adds
                // GroupIdList[0]=4 and GroupIdList[1]=9.
                for (int i = 0; i < queryRequest.GroupIdList.Length; i++)
                {
                    query?.TryAddQuery($"GroupIdList[{i}]", queryRequest.GroupIdList[i].ToString());
                }
            }

            QueryResult<GroupItemDto> result = await _httpClient.GetAsync<QueryResult<GroupItemDto>>($"/api/org/{_orgCode}/Group{query?.ToQueryString()}");


            return result;
        }

        /// <summary>
        /// The instance constructors check their keys, so an empty name or a non-positive id throws
        /// here, at indexing time.
        /// </summary>
        public IGroupInstance this[string name] => new PortalGroupInstanceService(_httpClient, _orgCode, name);
        public IGroupInstance this[int id]=> new PortalGroupInstanceService(_httpClient, _orgCode, id);

    }
}
