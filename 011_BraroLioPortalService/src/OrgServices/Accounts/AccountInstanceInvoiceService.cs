using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices.Accounts;

/// <summary>
/// Invoice listing for one account, handed on whole to the organisation's account service.
/// </summary>
public class AccountInstanceInvoiceService : IInvoice
{
    private readonly string _reference;
    private readonly InternalContext _internalContext;

    public AccountInstanceInvoiceService(string reference, InternalContext internalContext)
    {
        _reference = reference;
        _internalContext = internalContext;
    }

    public async Task<QueryResult<InvoiceItemDto>> ListAsync(InvoiceQueryDto queryRequest)
    {
        return await _internalContext.OrgService.Account[_reference].ListAsync(queryRequest);
    }
}
