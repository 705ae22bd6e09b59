/*
 * Base for services bound to one entity instance in an organisation. A derived class supplies the
 * entity name, and data, delete and update all go to the same route built from the org code, the
 * entity name and the encoded instance name. Updates are checked locally with a newly created
 * validator before the PUT is sent.
 */
using Common.Interfaces;
using FluentValidation;
using BraroLio.Portal.Client.Service.Helpers;

namespace BraroLio.Portal.Client.Service
{
    public abstract class ClientEntityInstanceService<TDataDto, TUpdateDto, TUpdateValidator>
        where TUpdateValidator : AbstractValidator<TUpdateDto>, new()
    {
        internal readonly IHttpClientService HttpClient;
        internal readonly string OrgCode;
        internal readonly string Name;

        public abstract string EntityName { get; }

        /// <summary>
        /// A numeric id becomes the name as its decimal text. A zero or negative id throws
        /// ValidationException, after the fields have already been assigned.
        /// </summary>
        public ClientEntityInstanceService(IHttpClientService httpClient, string orgCode, int id)
        {
            HttpClient = httpClient;
            OrgCode = orgCode;
            Name = $"{id}";
            if (id <= 0)
                throw new ValidationException("Id must be greater than 0");
        }

        public ClientEntityInstanceService(IHttpClientService httpClient, string orgCode, string name)
        {

            HttpClient = httpClient;
            OrgCode = orgCode;
            Name = name;
        }

        /// <summary>
        /// The name, path-encoded so spaces, slashes or dots in it cannot split or change the route.
        /// </summary>
        protected string EncodedName => Uri.EscapeDataString(Name).Replace(".", "%2E");

        /// <summary>
        /// Example: org "org1", entity "account" and name "a b.c" give
        /// api/org/org1/account/a%20b%2Ec. The org code is inserted unencoded.
        /// </summary>
        public virtual string Api => $"api/org/{OrgCode}/{EntityName}/{EncodedName}";

        public virtual async Task<TDataDto> DataAsync()
        {
            return await HttpClient.GetAsync<TDataDto>(Api);
        }

        public virtual async Task DeleteAsync()
        {
            await HttpClient.DeleteAsync(Api);
        }

        public virtual async Task<TDataDto> UpdateAsync(TUpdateDto item)
        {
            // The new() constraint lets a fresh validator be made on each call. The awaited check
            // finishes before the PUT is issued.
            await ValidationHelper.ValidateDto(item, new TUpdateValidator());
            return await HttpClient.PutAsync<TUpdateDto, TDataDto>(Api, item);
        }
    }
}
