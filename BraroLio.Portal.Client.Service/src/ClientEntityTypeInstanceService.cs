/*
 * Adds a type segment between the entity name and the encoded instance name, so data, delete and
 * update target api/org/{org}/{entity}/{type}/{name}.
 */
using Common.Interfaces;
using FluentValidation;

namespace BraroLio.Portal.Client.Service
{
    public abstract class ClientEntityTypeInstanceService<TDataDto, TUpdateDto, TUpdateValidator> : ClientEntityInstanceService<TDataDto, TUpdateDto, TUpdateValidator>
         where TUpdateValidator : AbstractValidator<TUpdateDto>, new()
    {
        internal readonly string Type;

        public ClientEntityTypeInstanceService(IHttpClientService httpClient, string orgCode, string type, int id) : base(httpClient, orgCode, id)
        {
            Type = type;
        }

        public ClientEntityTypeInstanceService(IHttpClientService httpClient, string orgCode, string type, string name) : base(httpClient, orgCode, name)
        {
            Type = type;
        }

        /// <summary>
        /// Type is inserted as given, while the name goes through EncodedName.
        /// </summary>
        public override string Api => $"api/org/{OrgCode}/{EntityName}/{Type}/{EncodedName}";
    }
}
