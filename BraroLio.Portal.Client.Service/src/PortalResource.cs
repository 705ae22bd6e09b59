/*
 * Gives resource access for one organisation on top of the generic entity service, under the
 * entity name "resource". Both indexers build a new PortalResourceInstanceService on each access,
 * sharing this service's HTTP client and organisation code.
 */
using System.Net.Http;
using Common.Interfaces;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    public class PortalResource :
            ClientEntityService<ResourceDataDto, ResourceUpdateDto, ResourceUpdateDtoValidator, ResourceUpdateDto, ResourceUpdateDtoValidator, ResourceQueryDto, ResourceQueryRequestValidator, ResourceItemDto>,
            IResource
    {
        public PortalResource(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode) { }

        #region IResource Interface
        public IResourceInstance this[int id]
        {
            // No request is made here; an id of zero or less is refused by the instance
            // constructor.
            get => new PortalResourceInstanceService(_httpClient, _orgCode, id);
        }
        public IResourceInstance this[string name] => new PortalResourceInstanceService(_httpClient, _orgCode, name);
        public override string EntityName => "resource";

        #endregion
    }
}
