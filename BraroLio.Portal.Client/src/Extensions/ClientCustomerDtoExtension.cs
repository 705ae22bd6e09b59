/*
 * Builds the customer list held in UserDataDto from a page of query results: one CustomerItem per
 * entry in Items, in the same order, with every field copied unchanged.
 */
using System.Collections.Generic;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Extensions
{
    public static class ClientCustomerDtoExtension
    {
        /// <summary>
        /// convert <see cref="CustomerItemDto"></see>to list of <see cref="UserDataDto.CustomerItem"/>
        /// </summary>
        /// <param name="customerItemDto"></param>
        /// <returns></returns>
        public static List<UserDataDto.CustomerItem> ToCustomerItemList(this Model.QueryResult<CustomerItemDto> customerItemDto)
        {
            List<UserDataDto.CustomerItem> CustomerList = new();

            // An empty Items gives an empty list.
            foreach (var item in customerItemDto.Items)
            {
                CustomerList.Add(new UserDataDto.CustomerItem
                {
                    CustomerName = item.CustomerName,
                    CustomerId = item.CustomerId,
                    CustomerCode = item.CustomerCode,
                    OrgId = item.OrgId,
                    ExternalIntIdRef = item.ExternalIntIdRef,
                    Accounts = item.Accounts
                });
            }

            return CustomerList;

        }
    }
}
