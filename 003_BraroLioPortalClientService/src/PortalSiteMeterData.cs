using System.Net.Http;
using Common.Interfaces;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    /// <summary>
    /// Meter data for one site, keyed by the NMI.
    /// </summary>
    internal class PortalSiteMeterData :
        ClientEntityService<MeterDataDataDto, MeterDataUpdateDto, MeterDataUpdateDtoValidator, MeterDataUpdateDto, MeterDataUpdateDtoValidator, MeterDataQueryDto, QueryRequestValidator<MeterDataQueryDto>, MeterDataItemDto>,
        IMeterData
    {
        // Specific to Meterdata
        private readonly string _nmi;

        public PortalSiteMeterData(IHttpClientService httpClient, string orgCode, string nmi) : base(httpClient, orgCode)
        {
            _nmi = nmi;
        }

        #region IMeterData Interface
        // Got an MeterData Instance by name
        public IMeterDataInstance this[string name] => new PortalMeterDataInstance(_httpClient, _orgCode, _nmi);
        /// <summary>
        /// Entity name the base service uses when it builds meter data requests.
        /// </summary>
        public override string EntityName => "meterdata";

        #endregion
    }
}
