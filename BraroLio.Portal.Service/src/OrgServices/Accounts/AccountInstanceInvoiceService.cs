/*
 * Lists invoices for one account by handing the query to the organisation service's account entry,
 * looked up by the stored reference. The parameterless list builds a default query and takes the
 * same path, so both overloads give results shaped by that account service.
 */
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices.Accounts;

/// <summary>
/// Invoice listing for one account, handed on whole to the organisation's account service.
/// </summary>
public class AccountInstanceInvoiceService : IInvoice
{
    /// <summary>
    /// Used as the key into the organisation service's account indexer; the constructor stores it
    /// without checking it.
    /// </summary>
    private readonly string _reference;
    private readonly InternalContext _internalContext;

    public AccountInstanceInvoiceService(string reference, InternalContext internalContext)
    {
        _reference = reference;
        _internalContext = internalContext;
    }

    public async Task<QueryResult<InvoiceItemDto>> ListAsync(InvoiceQueryDto queryRequest)
    {
        // No filtering or paging happens here, and the query, even null, goes on unchanged.
        return await _internalContext.OrgService.Account[_reference].ListAsync(queryRequest);
    }

    public IInvoiceInstance this[string name] => throw new NotImplementedException();
    public IInvoiceInstance this[int id] => throw new NotImplementedException();
    public Task<InvoiceDataDto> CreateAsync(InvoiceUpdateDto item) => throw new NotImplementedException();
    /// <summary>
    /// Reuses the forwarding overload with a new default query object.
    /// </summary>
    public Task<QueryResult<InvoiceItemDto>> ListAsync() => ListAsync(new InvoiceQueryDto());
    public MetaData Info() => new() { EntityName = "Invoice" };
    public Task<List<InvoiceHistoryDto>> GetInvoiceHistoryAsync(DateOnly startDate, DateOnly endDate) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(InvoiceQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(InvoiceQueryDto query, string? format) => throw new NotImplementedException();
}
