/*
 * Wraps one group of an organisation, addressed either by numeric id or by name, and turns its
 * operations into REST calls through the shared HTTP client. Each constructor sets exactly one of
 * the two keys. Read, delete and update all build the same "api/org/{org}/Group/{key}" route from
 * that key. Users, Grants and Memberships return a fresh sub-service for the group on every
 * access, and they need the numeric id.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    public class PortalGroupInstanceService : IGroupInstance
    {
        private readonly string _orgCode;
        private int? _groupId;
        private string? _groupName;
        private readonly IHttpClientService _httpClient;
        /// <summary>
        /// Zero or negative ids throw, so a group built this way always has a positive id and no
        /// name.
        /// </summary>
        public PortalGroupInstanceService(IHttpClientService httpClient, string orgCode,int id)
        {
            _orgCode = orgCode;
            _httpClient = httpClient;
            if (id <= 0)
            {
                throw new AlsalioInvalidReferenceException($"Invalid group id : {id}");
            }
            _groupId = id;
            _groupName = null;
        }
        /// <summary>
        /// A null or empty name throws. Otherwise the group is keyed by name and _groupId stays
        /// null.
        /// </summary>
        public PortalGroupInstanceService(IHttpClientService httpClient ,string orgCode, string name)
        {
            _orgCode = orgCode;
            _httpClient = httpClient;
            if (string.IsNullOrEmpty(name))
            {
            throw new AlsalioInvalidReferenceException("Invalid group name");
            }
            _groupName = name;
            _groupId = null;
        }
        /// <summary>
        /// The sub-services are built from _groupId!.Value, so they can only be used on a group
        /// created from an id. For a name-keyed group the null id makes .Value throw. The same
        /// holds for Grants and Memberships.
        /// </summary>
        public IUser Users => new PortalGroupUserService(_httpClient, _orgCode, _groupId!.Value);
        public IGrant Grants => new PortalGroupGrantService(_httpClient, _orgCode, _groupId!.Value);
        public IMembership Memberships => new PortalGroupMembershipService(_httpClient, _orgCode, _groupId!.Value);
        /// <summary>
        /// The organisation's resources, to which this group's grants refer.
        /// </summary>
        public IResource Resources => new PortalResource(_httpClient, _orgCode);

        public async Task<GroupDataDto> DataAsync()
        {
            var result = await _httpClient.GetAsync<GroupDataDto>(InstanceUrl(_groupId, _groupName));
            return result;
        }

        public async Task DeleteAsync()
        {
            await _httpClient.DeleteAsync(InstanceUrl(_groupId, _groupName));
        }

        public async Task<GroupDataDto> UpdateAsync(GroupUpdateDto item)
        {
            // The DTO is validated before the PUT, so a failed check ends the call and no request
            // is sent.
            await ValidationHelper.ValidateDto(item, new GroupUpdateDtoValidator(), true);
            var result = await _httpClient.PutAsync<GroupUpdateDto, GroupDataDto>(InstanceUrl(_groupId, _groupName), item);
            return result;
        }
        /// <summary>
        /// The key comes from the fields: the id wins when it is set, otherwise the name is used.
        /// For example, org "A1" with id 7 gives "api/org/A1/Group/7". The throw is reached only
        /// when both are null, which neither constructor produces.
        /// </summary>
        private string InstanceUrl(int? id, string? name)
        {
            var i = _groupId?.ToString() ?? _groupName ?? throw new AlsalioInvalidReferenceException("Invalid group reference");
            var url = $"api/org/{_orgCode}/Group/{i}" ;
            return url;
        }
    }
}
