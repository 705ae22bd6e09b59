/*
 * Address lookup: a query returning a QueryResult, and a single lookup by a string term.
 */
namespace BraroLio.Portal.Model.Interface;

public interface IAddress
{
    Task<QueryResult<AddressItemDto>> ListAsync(AddressQueryDto queryRequest);
    Task<AddressDataDto> GetAddress(string addressTerm);
}
