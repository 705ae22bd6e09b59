/*
 * Gives site access for one organisation through the generic entity service under the entity name
 * "site". It hands out PortalSiteInstance objects that share its HTTP client and organisation
 * code.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    public class PortalSiteService :
        ClientEntityService<SiteDataDto, SiteUpdateDto, SiteUpdateDtoValidator, SiteUpdateDto, SiteUpdateDtoValidator, SiteQueryDto, QueryRequestValidator<SiteQueryDto>, SiteItemDto>,
        ISite
    {
        public PortalSiteService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode) { }

        #region ISite Interface
        // Got an Site Instance by name
        public ISiteInstance this[string name] => new PortalSiteInstance(_httpClient, _orgCode, name);
        public override string EntityName => "site";

        #endregion

        /// <summary>
        /// A numeric id is turned into its string form, so id 42 addresses the same site as name
        /// "42".
        /// </summary>
        public ISiteInstance this[int id] => new PortalSiteInstance(_httpClient, _orgCode, id.ToString());
    }
}
