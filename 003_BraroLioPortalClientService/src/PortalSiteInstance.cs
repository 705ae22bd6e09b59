using System.Diagnostics.Contracts;
using Common.Interfaces;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    /// <summary>
    /// Site Fields with Label Support
    /// </summary>
    public class PortalSiteInstance :
        ClientEntityInstanceService<SiteDataDto, SiteUpdateDto, SiteUpdateDtoValidator>,
        ISiteInstance
    {
        private readonly string _nmi;

        /// <summary>
        /// The name given here is also the site's NMI, used for meter data and label routes.
        /// </summary>
        public PortalSiteInstance(IHttpClientService httpClient, string orgCode, string name) 
            : base(httpClient, orgCode, name) 
        {
            _nmi = name;
        }

        public override string EntityName => "Site";

        #region Navigation Properties
        public IMeterData MeterData => new PortalSiteMeterData(HttpClient, OrgCode, _nmi);
        #endregion

        public async Task AddLabel(LabelItemDto label)
        {
            await HttpClient.PostAsync<LabelItemDto>(Api + "/label", label);
        }
        public async Task DeleteLabel(string label)
        {
            // Path-encoding the label lets labels with spaces or slashes fit in one path segment.
            await HttpClient.DeleteAsync(Api + "/label/" + System.Web.HttpUtility.UrlPathEncode(label));
        }
    }
}
