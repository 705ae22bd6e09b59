/*
 * Client for one account of an organisation, identified by its account number. Through the generic
 * instance service, data and update use api/org/{org}/account/{encoded number}. It also fetches
 * the summary, hierarchy and diagrams, adds and removes labels, and returns child services for
 * payments, invoices, documents, transactions and dashboard data. Each child service is created on
 * every property read, sharing this instance's client, org code and account number.
 */
using Common.Interfaces;
using System;
using System.Threading.Tasks;
using System.Web;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Client.Service.Dashboards;

namespace BraroLio.Portal.Client.Service;

public class PortalAccountInstance :
    ClientEntityInstanceService<AccountDataDto, AccountUpdateDto, AccountUpdateDtoValidator>, IAccountInstance
{
    private readonly string _accountNumber;

    /// <summary>
    /// The account number goes to the base as the instance name and is also kept raw. The summary,
    /// hierarchy and diagram routes insert it unencoded, while Api uses the encoded form.
    /// </summary>
    public PortalAccountInstance(IHttpClientService httpClient, string orgCode, string accountNumber) : base(
        httpClient, orgCode, accountNumber)
    {
        _accountNumber = accountNumber;
    }

    public override string EntityName => "account";

    public override Task DeleteAsync()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Example: org "org1" and account "A.1" give api/org/org1/account/A.1/summary, whereas Api
    /// would carry A%2E1.
    /// </summary>
    public async Task<AccountSummaryDto> GetAccountSummaryAsync()
    {
        return await HttpClient.GetAsync<AccountSummaryDto>(
            $"api/org/{OrgCode}/account/{_accountNumber}/summary");
    }

    public Task<AccountHierarchyDto> AccountHierarchyAsync()
    {
        // Here "hierarchy" comes before the account number, unlike the summary and diagram routes.
        return HttpClient.GetAsync<AccountHierarchyDto>("api/org/" + OrgCode + "/account/hierarchy/" +
                                                        _accountNumber);
    }

    public async Task AddLabel(LabelItemDto label)
    {
        // Label routes build on Api, so they carry the encoded account number.
        await HttpClient.PostAsync(Api + "/label", label);
    }

    public async Task DeleteLabel(string label)
    {
        // HttpUtility.UrlPathEncode turns spaces into %20 but does not encode slashes, unlike the
        // EscapeDataString behind Api.
        await HttpClient.DeleteAsync(Api + "/label/" + HttpUtility.UrlPathEncode(label));
    }

    public async Task<DiagramDto?> GetDiagram(string requestType)
    {
        // requestType becomes the last path segment exactly as given.
        return await HttpClient.GetAsync<DiagramDto>(
            $"api/org/{OrgCode}/account/{_accountNumber}/Diagram/{requestType}");
    }

    public IAccountInstance Parent => throw new NotImplementedException();
    public ISiteInstance Site => throw new NotImplementedException();
    public IAccount Accounts => throw new NotImplementedException();
    public ISite Sites => throw new NotImplementedException();
    /// <summary>
    /// Payments is scoped only to the organisation, with no account number, unlike the invoice,
    /// document and transaction services. Every read creates a new object.
    /// </summary>
    public IPayment Payments => new PortalPaymentService(HttpClient, OrgCode);
    public IInvoice Invoices => new PortalAccountInvoiceService(HttpClient, OrgCode, _accountNumber);
    public IStatement Statements => throw new NotImplementedException();
    public IAccountProduct AccountProducts => throw new NotImplementedException();
    public IAccountDocument Documents => new PortalAccountDocumentService(HttpClient, OrgCode, _accountNumber);
    public ITransaction Transactions => new PortalAccountTransactionService(HttpClient, OrgCode, _accountNumber);
    public IProduct Products => throw new NotImplementedException();
    public IRateCard RateCards => throw new NotImplementedException();
    public IAudit Audits => throw new NotImplementedException();
    public IOption Options => throw new NotImplementedException();
    public IInteraction Interactions => throw new NotImplementedException();
    public IServiceRequest ServiceRequests => throw new NotImplementedException();
    IServiceRequest IAccountInstance.ServiceRequests
    {
        get => throw new NotImplementedException();
        set => throw new NotImplementedException();
    }
    public IBillingInstance Billing => throw new NotImplementedException();
    public IFileDownloadRequest FileDownloadRequest => throw new NotImplementedException();
    /// <summary>
    /// Dashboard data requests go through a factory bound to this org and account.
    /// </summary>
    public IDataFactory Data => new PortalAccountDataFactoryService(HttpClient, OrgCode, _accountNumber);
}
