/*
 * Client for the users of a purchase group. It sends bulk user assignments in a single POST,
 * removes one user from a group with a DELETE, and pages a group's users with a GET built from a
 * user query DTO. Every URL is rooted at the org-scoped PurchaseGroup route and uses the base
 * class's _httpClient and _orgCode.
 */
using Common.Interfaces;
using Microsoft.AspNetCore.Http;
using System.Runtime.CompilerServices;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service
{
    public class PortalPurchaseGroupUserService : ClientEntityService<PurchaseGroupUserDataDto, PurchaseGroupUserCreateDto,
        PurchaseGroupUserCreateDtoValidator, PurchaseGroupUserUpdateDto, PurchaseGroupUserUpdateDtoValidator,
        PurchaseGroupUserQueryDto, PurchaseGroupUserQueryRequestValidator, PurchaseGroupUserItemDto>,
        IPurchaseGroupUser
    {
        public PortalPurchaseGroupUserService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
        {
        }

        public IPurchaseGroupUserInstance this[string name] => throw new NotImplementedException();

        public IPurchaseGroupUserInstance this[int id] => throw new NotImplementedException();

        public override string EntityName => "purchaseGroup";

        public Task<PurchaseGroupUserDataDto> CreateAsync(PurchaseGroupUserUpdateDto item)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// The whole list goes out in one POST to the shared users route; no per-item validation
        /// happens here.
        /// </summary>
        public async Task CreateBulkAsync(List<PurchaseGroupUserDataDto> userDataDtos)
        {
            await _httpClient.PostAsync("api/org/" + _orgCode + "/PurchaseGroup/users", userDataDtos);
        }
        /// <summary>
        /// Both ids go into the path, so only that one membership is addressed.
        /// </summary>
        public async Task DeleteUser(int purchaseGroupId, int userId)
        {
            await _httpClient.DeleteAsync($"api/org/{_orgCode}/PurchaseGroup/{purchaseGroupId}/users/{userId}");
        }
        public async Task<QueryResult<UserItemDto>> GetUsersAsync(int purchaseGroupId, UserQueryDto userQueryDto)
        {
            // A null userQueryDto yields a null string, which interpolates as empty and requests
            // the unfiltered user list.
            var queryString = userQueryDto?.ReadQueryRequest().ToQueryString();
            // Example: group 12 with no query requests api/org/{org}/PurchaseGroup/12/users.
            return await _httpClient.GetAsync<QueryResult<UserItemDto>>($"api/org/{_orgCode}/PurchaseGroup/{purchaseGroupId}/users{queryString}");
        }
    }
}
