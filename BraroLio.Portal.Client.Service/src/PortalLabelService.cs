/*
 * Label collection for a single entity type within an organisation, with separate create and
 * update DTOs. The type is appended to the base route, so listing and creating happen per type.
 * The indexers return PortalLabelInstance objects that carry the same type.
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
    internal class PortalLabelService : ClientEntityService<
        LabelDataDto,
        LabelCreateDto,
        LabelCreateDtoValidator,
        LabelUpdateDto,
        LabelUpdateDtoValidator,
        LabelQueryDto,
        LabelQueryDtoValidator,
        LabelItemDto>, ILabel
    {
        private readonly string _type;
        public PortalLabelService(IHttpClientService httpClient, string orgCode,string type) : base(httpClient, orgCode)
        {
            _type = type;
        }
        /// <summary>
        /// Appends "/" and the type to the base route, so a type "contact" adds "/contact". A null
        /// or empty type is not checked and leaves a trailing slash.
        /// </summary>
        public override string Api => base.Api + "/" + _type;

        public override string EntityName => "label";

        /// <summary>
        /// Both indexers pass the stored type on, so an instance addresses its label within the
        /// same type.
        /// </summary>
        public ILabelInstance this[int id] => new PortalLabelInstance(_httpClient, _orgCode, _type, id);
        public ILabelInstance this[string name] => new PortalLabelInstance(_httpClient, _orgCode, _type, name);
    }
}
