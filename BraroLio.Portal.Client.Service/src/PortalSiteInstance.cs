/*
 * Wraps one site of an organisation, identified by a name string, and adds diagram, label and
 * meter-data calls to the generic instance operations from its base class. The name is passed to
 * the base and also kept here, so that the meter-data service can be built for the same site. The
 * diagram and label requests all extend the base's Api path.
 */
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

        public PortalSiteInstance(IHttpClientService httpClient, string orgCode, string name) 
            : base(httpClient, orgCode, name) 
        {
            _nmi = name;
        }

        public override string EntityName => "Site";

        #region Navigation Properties
        /// <summary>
        /// A new meter-data service is made on each access, scoped to the same organisation and
        /// site name.
        /// </summary>
        public IMeterData MeterData => new PortalSiteMeterData(HttpClient, OrgCode, _nmi);
        public IAccount Accounts => throw new NotImplementedException();
        public IServiceRequest ServiceRequests
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        public ISiteHistory SiteHistories
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        /// Example: "api/org/A1/Site/6100012345/Diagram".
        /// </summary>
        public async Task<DiagramDto> GetDiagram()
        {
            return await HttpClient.GetAsync<DiagramDto>(Api + "/Diagram");
        }

        public async Task AddLabel(LabelItemDto label)
        {
            await HttpClient.PostAsync<LabelItemDto>(Api + "/label", label);
        }
        public async Task DeleteLabel(string label)
        {
            // The label is path-encoded, so a label such as "hot water" becomes "hot%20water" in
            // the URL.
            await HttpClient.DeleteAsync(Api + "/label/" + System.Web.HttpUtility.UrlPathEncode(label));
        }
    }
}
