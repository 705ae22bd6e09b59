/*
 * Client for a single replication job, addressed by id under the core route. The job actions each
 * post an empty request to a sub-path of that route.
 */
using Common.Interfaces;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    public class PortalReplicationJobInstance : ClientEntityInstanceService<ReplicationJobDataDto,
        ReplicationJobDataUpdateDto, ReplicationJobNodeDataUpdateDtoValidator>, IReplicationJobInstance
    {
        /// <summary>
        /// Kept here because Api needs the id to build the per-job path.
        /// </summary>
        private readonly int _id;

        public PortalReplicationJobInstance(IHttpClientService httpClient, string orgCode, int id) : base(httpClient, orgCode, id)
        {
            _id = id;
        }

        public override string EntityName => "ReplicationJob";

        /// <summary>
        /// Example: id 7 gives api/core/ReplicationJob/7, whatever the org code is.
        /// </summary>
        public override string Api => $"api/core/{EntityName}/{_id}";

        public async Task EnableNode()
        {
            // POSTs with no body. Suspend and Start follow the same pattern with their own suffix.
            await HttpClient.PostAsync(Api + "/Enable");
        }
        public async Task SuspendNode()
        {
            await HttpClient.PostAsync(Api + "/Suspend");
        }
        public async Task StartNode()
        {
            await HttpClient.PostAsync(Api + "/Start");
        }
    }
}
