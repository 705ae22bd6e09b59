/*
 * A single label of one entity type. It is created only inside this assembly, since both
 * constructors are internal. Reading, updating and deleting come from the typed instance base. The
 * two methods here attach the label to entities or detach it by posting entity keys to sub-routes
 * of the base's Api route.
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
    public class PortalLabelInstance : ClientEntityTypeInstanceService<LabelDataDto, LabelUpdateDto, LabelUpdateDtoValidator>, ILabelInstance
    {
        internal PortalLabelInstance(IHttpClientService httpClient, string orgCode, string type, string name) : base(httpClient, orgCode, type, name)
        {
        }
        internal PortalLabelInstance(IHttpClientService httpClient, string orgCode, string type, int id) : base(httpClient, orgCode, type, id)
        {
        }
        public override string EntityName => "Label";
        public async Task AddLabelToEntities(string[] Keys)
        {
            // The keys array is the POST body, sent to the Api route plus "/AddItems".
            await HttpClient.PostAsync(Api + "/AddItems", Keys);
        }
        public async Task RemoveLabelFromEntities(string[] Keys)
        {
            // The same keys body is sent to "/RemoveItems" to detach the label.
            await HttpClient.PostAsync(Api + "/RemoveItems", Keys);        
        }
    }
}
