/*
 * Picks the label collection for one entity type: indexing by a type string returns a new
 * PortalLabelService for that type, which shares this object's HTTP client and organisation code.
 */
using System.Text.Json;
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    internal class PortalLabelEntityInstance : ILabelEntitySelector
    {
        private readonly IHttpClientService _httpClient;
        private readonly string _orgCode;
        public PortalLabelEntityInstance(IHttpClientService httpClient, string orgCode)
        {
            _httpClient = httpClient;
            _orgCode = orgCode;
        }

        /// <summary>
        /// Every access creates a new service; nothing is cached between lookups.
        /// </summary>
        public ILabel this[string type] =>  new PortalLabelService(_httpClient, _orgCode, type);
    }
}
