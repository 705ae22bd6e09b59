/*
 * Client for one membership of an organisation, addressed by a numeric id. DeleteAsync sends a
 * DELETE to api/org/{org}/Membership/{id}.
 */
using Common.Interfaces;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    internal class MembershipInstance : IMembershipInstance
    {
        private readonly IHttpClientService _httpClient;
        private readonly string             _orgCode;
        private readonly int                _id;

        /// <summary>
        /// The id is stored as given, without the positive-id check that
        /// ClientEntityInstanceService applies.
        /// </summary>
        public MembershipInstance(IHttpClientService httpClient, string orgCode, int id)
        {
            _httpClient = httpClient;
            _orgCode   = orgCode;
            _id        = id;
        }

        public Task<MembershipDataDto> DataAsync()
        {
            throw new System.NotImplementedException();
        }

        public Task DeleteAsync()
        {
            // The client's task is returned without being awaited here, so any failure surfaces
            // where the caller awaits it.
            return _httpClient.DeleteAsync($"api/org/{_orgCode}/Membership/{_id}");
        }

        public Task<MembershipDataDto> UpdateAsync(MembershipUpdateDto item)
        {
            throw new System.NotImplementedException();
        }
    }
}
