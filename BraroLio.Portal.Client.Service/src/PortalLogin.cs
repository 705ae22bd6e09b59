/*
 * Handles logins at platform level. The base is given the fixed code "core" instead of an
 * organisation, so routes live under "/api/core". It lists logins with an optional status filter
 * and verifies e-mail links without credentials. It also hands out per-login instances and the
 * signed-in user's view.
 */
using Common.Interfaces;
using Microsoft.AspNetCore.Http;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    public class PortalLogin : ClientEntityService<
        LoginDataDto,
        LoginUpdateDto,
        LoginUpdateDtoValidator,
        LoginUpdateDto,
        LoginUpdateDtoValidator,
        LoginQueryDto,
        LoginQueryDtoValidator,
        LoginItemDto>, ILogin
    {
        public PortalLogin(IHttpClientService httpClient)
         : base(httpClient, "core")
        {
        }
        /// <summary>
        /// A login instance needs only the client, with no organisation code.
        /// </summary>
        public ILoginInstance this[int id]=> new PortalLoginInstanceService(_httpClient, id);
        public ILoginInstance this[string name] => throw new NotImplementedException();
        public IMe Me => new PortalMe(_httpClient);

        /// <summary>
        /// Asked without credentials, as the code arrives by an e-mailed link before sign-in.
        /// </summary>
        public async Task<bool> VerifyEmailLink(string code)
        {
            // The code is escaped with Uri.EscapeDataString, so characters such as "/" or "+" stay
            // inside one path segment.
            return await _httpClient.GetAsAnonymousAsync<bool>($"/api/core/Login/verify/{Uri.EscapeDataString(code)}");
        }
        public async override Task<QueryResult<LoginItemDto>> ListAsync(LoginQueryDto queryRequest)
        {
            var query = queryRequest?.ReadQueryRequest();
            // The filter is added only for a non-empty list. The statuses are joined into one
            // comma-separated value using their enum names, so two statuses give
            // "LoginStatus=A,B".
            if (queryRequest?.LoginStatus is not null && queryRequest.LoginStatus.Count>0)
            {
                query?.TryAddQuery($"LoginStatus", string.Join(",",queryRequest.LoginStatus??new List<LoginStatus>()));
            }
            var response = await _httpClient.GetAsync<QueryResult<LoginItemDto>>
            ($"/api/core/Login{query?.ToQueryString()}");
            return response;
        }
        public override string EntityName => "login";
    }
}
