/*
 * Works on one resource of an organisation, addressed either by numeric id or by name, and builds
 * every request path from that choice. Each constructor checks its key and sets the other key to
 * null, so Api falls back to the encoded name only for a name-built instance. Grants and
 * UpdateOrgResourceAsync need the numeric id, while Groups and Users are organisation-wide
 * services created fresh on each access.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Common.Exceptions;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    internal class PortalResourceInstanceService : IResourceInstance
    {
        // Specific to resources
        private readonly string _orgCode;
        /// <summary>
        /// Exactly one of _resourceId and _resourceName is set, depending on the constructor used.
        /// </summary>
        private int? _resourceId;
        private string? _resourceName;
        private IHttpClientService _httpClient;
        
        public PortalResourceInstanceService(IHttpClientService httpClient, string orgCode, int id)
        {
            _orgCode = orgCode;
            _httpClient = httpClient;

            // Basic sanity checks
            if (id <= 0) throw new AlsalioInvalidReferenceException($"Invalid group id : {id}", null);

            _resourceId = id;
            _resourceName = null;
        }
        public PortalResourceInstanceService(IHttpClientService httpClient, string orgCode, string name)
        {
            _orgCode = orgCode;
            _httpClient = httpClient;

            // Basic sanity checks
            if (string.IsNullOrEmpty(name)) throw new AlsalioInvalidReferenceException("Invalid group name", null);

            _resourceName = name;
            _resourceId = null;
        }

        public async Task UpdateOrgResourceAsync(bool isActive)
        {
            // A name-built instance has no id, so the status update is refused before any request
            // is sent.
            if (_resourceId == null) throw new AlsalioApiException("ResourceId is null");
            // This call targets the organisation-level status path and carries the id in the body
            // rather than in the URL.
            await _httpClient.PutAsync<ResourceStatusDto>("api/org/" + _orgCode + "/resource/status", 
                new ResourceStatusDto() { IsActive = isActive, ResourceId = (int)_resourceId });
        }

        #region IEntityInstance interface

        /// <summary>
        /// Example: org "A1" and resource 7 give "api/org/A1/resource/7"; a name-built instance
        /// uses the path-encoded name.
        /// </summary>
        private string Api => $"api/org/{_orgCode}/resource/{_resourceId?.ToString() ?? System.Web.HttpUtility.UrlPathEncode(_resourceName)}";

        public async Task<ResourceDataDto> DataAsync()
        {
            return await _httpClient.GetAsync<ResourceDataDto>(Api);
        }

        public async Task<ResourceDataDto> UpdateAsync(ResourceUpdateDto item)
        {
            // The DTO is checked against ResourceUpdateDtoValidator before the PUT is sent.
            await item.ValidateDto(new ResourceUpdateDtoValidator());
            return await _httpClient.PutAsync<ResourceUpdateDto, ResourceDataDto>(Api, item);
        }

        public async Task DeleteAsync()
        {
            await _httpClient.DeleteAsync(Api);
        }

        /// <summary>
        /// Whether the user may use this resource, optionally for one instance of a type, e.g.
        /// "api/org/A1/resource/7/access?userName=jo&amp;instanceType=account&amp;instanceName=100".
        /// </summary>
        public async Task<bool> Access(string userName, string? instanceType = null, string? instanceName = null)
        {
            var query = new QueryStringBuilder();
            query.Add("userName", userName);
            // Optional parameters left null are left out of the query string rather than sent
            // empty.
            if (instanceType != null) query.Add("instanceType", instanceType);
            if (instanceName != null) query.Add("instanceName", instanceName);
            return await _httpClient.GetAsync<bool>(Api + "/access" + query);
        }

        /// <summary>
        /// The organisation's groups and users, among which this resource's grants are made.
        /// </summary>
        public IGroup Groups => new PortalGroupService(_httpClient, _orgCode);

        public IUser Users => new PortalUser(_httpClient, _orgCode);

        /// <summary>
        /// Casting the nullable id throws InvalidOperationException on a name-built instance, so
        /// grants are reachable only from an id-built one.
        /// </summary>
        public IGrant Grants => new PortalResourceGrantService(_httpClient, _orgCode, (int)_resourceId);

        #endregion
    }
}
