/*
 * Lists one org's customers for the current user. Ordinary users see only the customers they are
 * linked to, while admins and owners see all of the org's customers. The constructor builds a
 * no-tracking base query once. ListAsync checks permissions, projects active customers with their
 * accounts into item DTOs, applies the name search, optionally counts, then sorts and pages. The
 * indexers return per-customer instance services built from the same context, and the create and
 * download calls throw NotSupportedException.
 */
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;

using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices;

public class CustomerService : ICustomer
{
    private readonly int _userId;
    private readonly InternalContext _internalContext;
    /// <summary>
    /// Base query fixed at construction; ListAsync composes onto it, so the org and visibility
    /// restriction apply to every listing.
    /// </summary>
    private readonly IQueryable<Customer> _customerQuery;

    public CustomerService(InternalContext internalContext, string orgCode)
    {
        _internalContext = internalContext;
        _userId = internalContext.UserItemDto.UserId;
        var isAdmin = internalContext.UserItemDto.IsAdmin;
        var isOwner = internalContext.UserItemDto.IsOwner;

        _customerQuery = _internalContext.CoreRepo.Customers.Items.AsNoTracking()
            .Where(x => x.Org.OrgCode == orgCode);

        // Both flags false means an ordinary user: only customers with a UserCustomers row for
        // this user stay visible.
        if (isAdmin == false && isOwner == false)
        {
            //check if the user has the ability to see the customer
            _customerQuery = _customerQuery.Where(
                x => x.UserCustomers.Any(y => y.UserId == _userId));
        }
    }

    /// <summary>
    /// The indexers build from the context alone and do not go through _customerQuery.
    /// </summary>
    public ICustomerInstance this[string customerCode] =>
        new CustomerInstanceService(customerCode, _internalContext);

    public ICustomerInstance this[int id] => new CustomerInstanceService(id, _internalContext);

    public Task<CustomerDataDto> CreateAsync(CustomerUpdateDto item)
    {
        throw new NotSupportedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync()
    {
        throw new NotSupportedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync(CustomerQueryDto query)
    {
        throw new NotSupportedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync(CustomerQueryDto query, string format)
    {
        throw new NotSupportedException();
    }

    public MetaData Info()
    {
        return new MetaData { EntityName = "Customer", FileFormats = ["csv"] };
    }

    public async Task<QueryResult<CustomerItemDto>> ListAsync(CustomerQueryDto queryRequest)
    {
        // A null request, as the parameterless overload sends, falls back to default paging and no
        // search.
        queryRequest ??= new CustomerQueryDto();

        var result = new QueryResult<CustomerItemDto>
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };

        _internalContext.ValidatePermissions();

        var query = CustomerItemDto.Select(_customerQuery.Include(n => n.Accounts).Where(n => n.Active == true))
            .AsNoTracking();

        // Apply where clause here. 
        var filtered = ApplyFilter(query, queryRequest);

        // Counting runs on the filtered but unpaged query, so TotalCount is the match total across
        // all pages; NoCount skips that round trip.
        if (queryRequest.NoCount == false)
        {
            result.TotalCount = await filtered.CountAsync();
        }

        // CountOnly returns with Items unset. Otherwise rows are ordered by CustomerId, or by the
        // OrderBy string parsed by System.Linq.Dynamic.Core, then Skip/Take select the page.
        if (queryRequest.CountOnly)
        {
            return result;
        }

        // Do not hit db if CountOnly==true.
        result.Items = await (string.IsNullOrWhiteSpace(queryRequest.OrderBy)
                ? filtered.OrderBy(x => x.CustomerId)
                : filtered.OrderBy(queryRequest.OrderBy))
            .Skip(result.Skip())
            .Take(result.Take()).ToListAsync();

        return result;
    }

    public Task<QueryResult<CustomerItemDto>> ListAsync()
    {
        return ListAsync(null);
    }

    /// <summary>
    /// Case-insensitive name match: the search is lowercased and compared with the lowercased
    /// CustomerName, so "Acme" matches "ACME Ltd". A null or empty search leaves the query
    /// untouched.
    /// </summary>
    private static IQueryable<CustomerItemDto> ApplyFilter(IQueryable<CustomerItemDto> source, CustomerQueryDto query)
    {
        if (string.IsNullOrEmpty(query.Search))
        {
            return source;
        }

        var search = query.Search.ToLowerInvariant();
        source = source.Where(x => x.CustomerName.ToLower().Contains(search));

        return source;
    }
}
