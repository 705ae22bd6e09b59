/*
 * Handles the grants of one resource. It reuses the generic entity operations but points them at
 * the resource's grants path instead of a top-level one, and adds bulk create and delete on that
 * same path.
 */
using Common.Interfaces;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    internal class PortalResourceGrantService :
        ClientEntityService<GrantDataDto, GrantUpdateDto, GrantUpdateDtoValidator, GrantUpdateDto, GrantUpdateDtoValidator, GrantQueryDto, GrantQueryRequestValidator, GrantItemDto>,
        IGrant
    {
        private readonly int? _resourceId;
        public PortalResourceGrantService(IHttpClientService httpClient, string orgCode, int resourceId) : base(httpClient, orgCode) 
        {
            _resourceId = resourceId;
        }

        #region IGrant Interface
        public override string EntityName { get => "grant"; }

        /// <summary>
        /// Example: org "A1" and resource 7 give "api/org/A1/Resource/7/grants"; the id comes from
        /// the int constructor, so it is never null here.
        /// </summary>
        public override string Api { get => $"api/org/{_orgCode}/Resource/{_resourceId}/grants"; }

        public IGrantInstance this[string name] => new PortalGrantInstanceService(_httpClient, _orgCode, name);

        public IGrantInstance this[int id] => new PortalGrantInstanceService(_httpClient, _orgCode, id);

        public async Task CreateBulkAsync(List<GrantUpdateDto> items)
        {
            // Sends the whole list in one POST to the "/bulk" path under Api.
            await _httpClient.PostAsync(Api + "/bulk", items);
        }

        public async Task DeleteBulkAsync(List<int> items)
        {
            await _httpClient.DeleteAsync(Api + "/bulk", items);
        }

        #endregion
    }
}
