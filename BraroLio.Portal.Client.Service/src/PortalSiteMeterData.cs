/*
 * Queries meter data for one site within an organisation, on top of the generic entity service,
 * which supplies the list, create and update calls. The NMI given at construction is stored once
 * and sent as an escaped nmi query parameter on the availability and refresh requests. The tree
 * request sends only the fields read from a query object. Every request path starts from the base
 * Api route, which uses the org code and the "meterdata" entity name.
 */
using System.Net.Http;
using Common.Interfaces;
using BraroLio.Portal.Client.Service;
using BraroLio.Common.Extensions;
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
            // The NMI is stored as given and is escaped only where it goes into a query string.
            _nmi = nmi;
        }

        #region IMeterData Interface
        // Got an MeterData Instance by name
        public IMeterDataInstance this[string name] => new PortalMeterDataInstance(_httpClient, _orgCode, _nmi);
        /// <summary>
        /// Entity name the base service uses when it builds meter data requests.
        /// </summary>
        public IMeterDataInstance this[int id] => throw new NotImplementedException();
        public override string EntityName => "meterdata";

        public async Task<TreeQueryResult<MeterDataNodeDto>> HierarchyAsync()
        {
            // The parameterless form sends a default query object, so the tree is fetched with
            // that object's default settings.
            return await HierarchyAsync(new MeterDataQueryDto());
        }

        public async Task<TreeQueryResult<MeterDataNodeDto>> HierarchyAsync(MeterDataQueryDto queryRequest)
        {
            // A null request is replaced by a default one, so a query string is still read and the
            // call does not fail on null.
            var query = (queryRequest ?? new MeterDataQueryDto()).ReadQueryRequest();
            return await _httpClient.GetAsync<TreeQueryResult<MeterDataNodeDto>>(Api + "/tree" + query.ToQueryString());
        }

        /// <summary>
        /// Which days hold data for this site's meters, e.g.
        /// "api/org/A1/meterdata/availability?nmi=6100012345&amp;fromDate=2024-01-01&amp;toDate=2024-01-31".
        /// </summary>
        public async Task<List<MeterDataAvailability>> AvailabilityAsync()
        {
            // EscapeDataString keeps characters such as & or = in the NMI from splitting the
            // query; no date range is sent in this form.
            return await _httpClient.GetAsync<List<MeterDataAvailability>>($"{Api}/availability?nmi={Uri.EscapeDataString(_nmi)}");
        }

        public async Task<List<MeterDataAvailability>> AvailabilityAsync(DateTime fromDate, DateTime toDate)
        {
            // Dates are formatted as yyyy-MM-dd, so the time of day is dropped: 31 Jan 2024 at
            // 15:30 becomes toDate=2024-01-31.
            return await _httpClient.GetAsync<List<MeterDataAvailability>>(
                $"{Api}/availability?nmi={Uri.EscapeDataString(_nmi)}&fromDate={fromDate:yyyy-MM-dd}&toDate={toDate:yyyy-MM-dd}");
        }

        /// <summary>
        /// Asks for this site's meter data to be read again from the given UTC time on.
        /// </summary>
        public async Task<MeterDataRefreshResult> RefreshAsync(DateTime utcTimeStamp)
        {
            // With a value of kind Utc, the round-trip "o" format under the invariant culture
            // gives text like 2024-01-01T00:00:00.0000000Z, and escaping turns its colons into
            // %3A.
            var timeStamp = Uri.EscapeDataString(utcTimeStamp.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
            // The NMI and the time travel only in the query string, and the post has no body.
            return await _httpClient.PostAsync<MeterDataRefreshResult>($"{Api}/refresh?nmi={Uri.EscapeDataString(_nmi)}&utcTimeStamp={timeStamp}");
        }

        public Task<PortalFileDataDto> ProcessUploadAsync(PortalFileDataDto portalFileData)
        {
            throw new NotImplementedException();
        }

        public Task<PortalFileDataDto> ProcessUploadAsync(string data)
        {
            throw new NotImplementedException();
        }

        public Task<PortalFileDataDto> ProcessUploadAsync(string data, string filename)
        {
            throw new NotImplementedException();
        }

        public Task<PortalFileDataDto> ProcessUploadAsync(string data, string filename, string format)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
