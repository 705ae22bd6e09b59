/*
 * Gives callers one client object per organisation, from which that organisation's other APIs are
 * reached. The constructor stores an HTTP client service and an org code, and most properties
 * build a new service object from those two values on every read, so the sub-services share the
 * client and org code but no other state. The org's own record is read with a GET and updated with
 * a validated PUT, both on api/org/{org}. No call order is needed, because the two fields are set
 * once in the constructor and never change.
 */
using System.Threading.Tasks;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using Common.Interfaces;
using Common.Models;
using Common.Exceptions;
using System;
using Common.Interface;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service;

/// <summary>
/// Implements IOrgInstance as a thin navigator: it makes no HTTP calls for the sub-services itself,
/// only for the org's own record.
/// </summary>
public class PortalOrgInstance : IOrgInstance
{
    /// <summary>
    /// Passed to every service object this class creates, so all of them send requests through this
    /// same client instance.
    /// </summary>
    private readonly IHttpClientService _httpClient;
    /// <summary>
    /// Inserted into every route as api/org/{org}; it is not checked here, so a null or empty value
    /// goes straight into the URLs.
    /// </summary>
    private readonly string _orgCode;
    public PortalOrgInstance(IHttpClientService httpClient, string orgCode)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
    }

    /// <summary>
    /// Each read constructs a new service object rather than returning a cached one, so two reads
    /// give two distinct instances bound to the same client and org code.
    /// </summary>
    public IReport Report => new PortalReport(_httpClient, _orgCode);

    public IResource Resource => new PortalResource(_httpClient, _orgCode);

    public IUser User => new PortalUser(_httpClient, _orgCode);

    public IMembership Membership => new PortalMembershipService(_httpClient, _orgCode);
    public IGroup Group => new PortalGroupService(_httpClient, _orgCode);
    public IGrant Grant => new PortalGrantsService(_httpClient, _orgCode);
    public IInvitation Invitation => new PortalInvitationService(_httpClient, _orgCode);
    public IPurchaseGroup PurchaseGroup => new PortalPurchaseGroupService(_httpClient, _orgCode);

    public IPurchaseContract PurchaseContract => new PortalPpContractService(_httpClient, _orgCode);

    public IPurchaseContractPeriod PurchaseContractPeriod => new PortalPpContractPeriodService(_httpClient, _orgCode);

    public IContractNomination ContractNomination => new PortalContractNominationService(_httpClient, _orgCode);

    public ISwapContract SwapContract => new PortalPpSwapContractService(_httpClient, _orgCode);

    public IOrgSetting OrgSetting => new PortalOrgSettingService(_httpClient, _orgCode);

    public IPurchaseSwap PurchaseSwap => new PortalPpPurchaseSwapService(_httpClient, _orgCode);

    public IAudit Audit => throw new NotImplementedException();

    public IAccount Account => new PortalAccountService(_httpClient, _orgCode);

    public ITransaction Transactions => new PortalTransactionService(_httpClient, _orgCode);

    public ISite Site => new PortalSiteService(_httpClient, _orgCode);

    public ISiteHistory SiteHistory => throw new NotImplementedException();

    public IInvoice Invoice => new PortalInvoiceService(_httpClient, _orgCode);

    public IPayment Payment => new PortalPaymentService(_httpClient, _orgCode);

    public IStatement Statement => new PortalStatementService(_httpClient, _orgCode);

    public IRateCard RateCard => throw new NotImplementedException();

    public IMeterData MeterData => throw new NotImplementedException();

    public IEvent Event => new PortalCoreEventsOrg(_httpClient, _orgCode);

    public IPortalFile PortalFile => new PortalFileService(_httpClient, _orgCode);

    public IProduct Product => throw new NotImplementedException();

    public ITimeOfUse TimeOfUse => throw new NotImplementedException();

    public ICalendar Calendar => throw new NotImplementedException();

    public IBreakSet BreakSet => throw new NotImplementedException();

    public IOption Option => throw new NotImplementedException();

    public IDashboard Dashboard => throw new NotImplementedException();

    public IMetric Metric => throw new NotImplementedException();

    public INotification Notification => throw new NotImplementedException();

    public IInteraction Interaction => throw new NotImplementedException();

    public IServiceRequest ServiceRequest => throw new NotImplementedException();

    public IJob Job => throw new NotImplementedException();

    public IJobRun JobRun => throw new NotImplementedException();

    public IBilling Billing => throw new NotImplementedException();

    public IDataPoint DataPoint => throw new NotImplementedException();

    public INote Note => new PortalNoteService(_httpClient, _orgCode);

    /// <summary>
    /// Me and Label return instance objects rather than collection services, but they are built
    /// from the same client and org code.
    /// </summary>
    public IUserMe Me => new PortalUserMeInstance(_httpClient, _orgCode);

    public ILabelEntitySelector Label => new PortalLabelEntityInstance(_httpClient, _orgCode);

    public ICustomer Customer => new PortalCustomerService(_httpClient, _orgCode);

    public IWholeSalePrice WholeSalePrice => new PortalWholeSalePriceService(_httpClient, _orgCode);

    public IFileDownloadRequest FileDownloadRequest => new PortalFileDownloadRequestService(_httpClient, _orgCode);

    public IUserAccount UserAccount => new PortalUserAccountService(_httpClient, _orgCode);

    public IPurchaseGroupUser PurchaseGroupUsers => new PortalPurchaseGroupUserService(_httpClient, _orgCode);

    public IPpDashboard PpDashboard => new PortalPpDashboard(_httpClient, _orgCode);

    public IAlert Alert => new PortalAlertService(_httpClient, _orgCode);

    /// <summary>
    /// The org's own data and update go to api/org/{org}; delete and search are not supported by
    /// this client and throw immediately without making a request.
    /// </summary>
    public async Task<OrgDataDto> DataAsync()
    {
        // Reads the org record with a GET on the org route, and the generic argument makes the
        // client deserialize the response into OrgDataDto.
        return await _httpClient.GetAsync<OrgDataDto>($"api/org/{_orgCode}");
    }

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }

    public Task<SearchResult> SearchAsync(string text)
    {
        throw new NotImplementedException();
    }

    public async Task<OrgDataDto> UpdateAsync(OrgUpdateDto item)
    {
        // The dto is checked with OrgUpdateDtoValidator, and that check is awaited before the PUT,
        // so the request is only sent once it has completed.
        await item.ValidateDto(new OrgUpdateDtoValidator());
        // PUT to the same route that DataAsync reads, sending OrgUpdateDto and reading the updated
        // record back as OrgDataDto.
        return await _httpClient.PutAsync<OrgUpdateDto, OrgDataDto>($"api/org/{_orgCode}", item);
    }
}
