using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Common.Exceptions;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    /// <summary>
    /// One resource, identified either by positive id or by non-empty name; exactly one of the two
    /// is set.
    /// </summary>
    internal class PortalResourceInstanceService : IResourceInstance
    {
        // Specific to resources
        private readonly string _orgCode;
        private int? _resourceId;
        private string? _resourceName;
        private IHttpClientService _httpClient;
        
        public PortalResourceInstanceService(IHttpClientService httpClient, string orgCode, int id)
        {
            _orgCode = orgCode;
            _httpClient = httpClient;

            // Basic sanity checks
            if (id <= 0) throw new AlsalioInvalidReferenceException($"Invalid group id : {id}", null);

            // Clearing the name keeps a single identity in use.
            _resourceId = id;
            _resourceName = null;
        }
        public PortalResourceInstanceService(IHttpClientService httpClient, string orgCode, string name)
        {
            _orgCode = orgCode;
            _httpClient = httpClient;

            // Basic sanity checks
            if (string.IsNullOrEmpty(name)) throw new AlsalioInvalidReferenceException("Invalid group name", null);

            // Built by name, the id stays null, so id-based calls on this instance will not work.
            _resourceName = name;
            _resourceId = null;
        }

        public async Task UpdateOrgResourceAsync(bool isActive)
        {
            // The status endpoint needs a numeric id, so a name-built instance fails here before
            // any request goes out.
            if (_resourceId == null) throw new AlsalioApiException("ResourceId is null");
            await _httpClient.PutAsync<ResourceStatusDto>("api/org/" + _orgCode + "/resource/status", 
                new ResourceStatusDto() { IsActive = isActive, ResourceId = (int)_resourceId });
        }

        #region IEntityInstance interface

        /// <summary>
        /// On a name-built instance the cast of the null id throws InvalidOperationException.
        /// </summary>
        public IGrant Grants => new PortalResourceGrantService(_httpClient, _orgCode, (int)_resourceId);

        #endregion
    }
}
