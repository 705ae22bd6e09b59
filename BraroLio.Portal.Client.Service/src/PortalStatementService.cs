/*
 * Lists and addresses the statements of one organisation on top of the generic entity service. Its
 * indexers create PortalStatementInstanceService objects that share its HTTP client and
 * organisation code. ListAsync is overridden to turn the query DTO into a query string on the
 * statement path.
 */
using Common.Interfaces;
using Microsoft.AspNetCore.Http.Extensions;
using System;
using System.Threading.Tasks;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    internal class PortalStatementService :
        ClientEntityService<StatementDataDto, StatementUpdateDto, StatementUpdateDtoValidator, StatementUpdateDto, StatementUpdateDtoValidator, StatementQueryDto, StatementQueryRequestValidator, StatementItemDto>,
        IStatement
    {
        #region IStatement Interface
        // Got an Statement Instance by name
        public override string EntityName => "statement";
        public override string Api => "api/org/" + _orgCode + "/statement";
        public PortalStatementService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode) { }
        public IStatementInstance this[string name] => new PortalStatementInstanceService(_httpClient, _orgCode, name);
        public IStatementInstance this[int id] => new PortalStatementInstanceService(_httpClient, _orgCode, id);

        public async override Task<QueryResult<StatementItemDto>> ListAsync(StatementQueryDto queryRequest)
        {
            // Add the query string
            QueryStringBuilder? builder = queryRequest?.ReadQueryRequest();

            // A null query request leaves builder null, and the interpolation then adds nothing,
            // giving "api/org/A1/Statement" for org "A1".
            return await _httpClient.GetAsync<QueryResult<StatementItemDto>>($"api/org/{_orgCode}/Statement{builder?.ToQueryString()}");
        }
        #endregion
    }
}
