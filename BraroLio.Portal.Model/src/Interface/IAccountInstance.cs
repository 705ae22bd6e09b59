/*
 * Handle for one account. Beyond the shared data, update, delete and label operations, it offers
 * summary, hierarchy and diagram queries and navigation to related collection services.
 */
using BraroLio.Portal.Model.Interface.Data;

namespace BraroLio.Portal.Model.Interface;

public interface IAccountInstance : IEntityInstance<AccountDataDto, AccountUpdateDto>, IDataEntity, ILabelSupportedEntityInstance<AccountDataDto>
{
    Task<AccountSummaryDto> GetAccountSummaryAsync();

    Task<AccountHierarchyDto> AccountHierarchyAsync();

    Task<DiagramDto> GetDiagram(string requestType);

    /// <summary>
    /// Returns another IAccountInstance, so callers can walk up the account tree one level at a
    /// time.
    /// </summary>
    IAccountInstance Parent { get; }

    ISiteInstance Site { get; }

    /// <summary>
    /// Collection services appear here as interfaces such as IAccount and ISite, while Parent and
    /// Site give single-instance handles.
    /// </summary>
    IAccount Accounts { get; }

    ISite Sites { get; }

    IPayment Payments { get; }

    IStatement Statements { get; }

    IInvoice Invoices { get; }

    IAccountProduct AccountProducts { get; }
    
    IAccountDocument Documents { get; }
    ITransaction Transactions { get; }
    
    IProduct Products { get; }
    
    IRateCard RateCards { get; }

    IAudit Audits { get; }

    IOption Options { get; }

    IInteraction Interactions { get; }

    /// <summary>
    /// The only member here with a setter, so the service request collection can be replaced after
    /// the instance is built.
    /// </summary>
    IServiceRequest ServiceRequests { get; set; }

    IBillingInstance Billing { get; }

    IFileDownloadRequest FileDownloadRequest { get; }
}
