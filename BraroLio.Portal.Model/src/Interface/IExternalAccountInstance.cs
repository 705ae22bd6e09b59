/*
 * External account handle that reads and updates the account and lists its invoices for a query.
 */
using System.Threading.Tasks;

namespace BraroLio.Portal.Model.Interface;

public interface IExternalAccountInstance : IExternalInstance<AccountDataDto, AccountUpdateDto>
{
    Task<QueryResult<InvoiceItemDto>> ListAsync(InvoiceQueryDto queryRequest);
}
