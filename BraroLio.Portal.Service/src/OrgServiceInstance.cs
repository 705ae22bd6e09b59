/*
 * Gives access to one organization's data and services for the signed-in login. The constructor
 * resolves the org from its code, and the caller's user record, through the security component and
 * stores both on the shared InternalContext. Each service property then builds a new service over
 * that same context on every access, so all of them act on the org resolved here. DataAsync
 * reports the cached org, and UpdateAsync lets portal admins change the org's code and name, then
 * refreshes the cached org.
 */
using Common.Exceptions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service
{
    public class OrgServiceInstance : IOrgInstance, IEntityInstance<OrgDataDto, OrgUpdateDto>
    {
        /// <summary>
        /// Shared context that this instance mutates (EntityOrg, UserItemDto) and hands to every
        /// service it creates, so its changes are visible to them.
        /// </summary>
        private readonly InternalContext _internalContext;
        /// <summary>
        /// Internal, so instances are created only within this assembly, with orgCode naming the
        /// org to open.
        /// </summary>
        internal OrgServiceInstance(string orgCode, InternalContext internalContext)
        {
            _internalContext = internalContext;
            // The org is resolved only when the context says this code requires one. Otherwise
            // EntityOrg is left as it was, and members that read it depend on it already being
            // set.
            if (internalContext.OrgRequired(orgCode))
            {
                _internalContext.EntityOrg = _internalContext.Security.GetOrg(internalContext.EntityLogin, orgCode);
            }

            // The user lookup runs after the org step because GetUser takes the EntityOrg just
            // set. Swapping the two blocks would look up the user against a stale or unset org.
            if (internalContext.UserRequired())
            {
                _internalContext.UserItemDto = _internalContext.Security.GetUser(_internalContext.EntityLogin, _internalContext.EntityOrg);
            }
        }

        /// <summary>
        /// Built from the cached EntityOrg with no database query, so it reflects whatever
        /// UpdateAsync last stored in the context. The returned task is already complete.
        /// </summary>
        public Task<OrgDataDto> DataAsync()
        {
            var org = _internalContext.EntityOrg;
            return Task.FromResult(new OrgDataDto
            {
                OrgId = org.OrgId,
                OrgName = org.OrgName,
                OrgCode = org.OrgCode
            });
        }

        public Task DeleteAsync()
        {
            throw new NotImplementedException();
        }

        public Org OrgEntity
        {
            get { return _internalContext.EntityOrg; }
        }

        public IReport Report
        {
            get
            {
                // Each access creates a fresh service, so a caller that needs one instance across
                // several calls should keep the returned object.
                return new OrgServices.ReportService(_internalContext);
            }
        }

        public IResource Resource
        {
            get { return new OrgServices.ResourceService(_internalContext); }
        }

        public IUser User
        {
            get { return new OrgServices.UserService(_internalContext); }
        }
        public IUserMe Me
        {
            get { return new UserMeService(_internalContext); }
        }
        public IMembership Membership
        {
            get { return new OrgServices.MembershipService(_internalContext); }
        }

        public IGroup Group
        {
            get { return new OrgServices.GroupService(_internalContext); }
        }

        public IGrant Grant
        {
            get { return new OrgServices.GrantService(_internalContext); }
        }

        public IInvitation Invitation
        {
            get { return new InvitationService(_internalContext); }
        }
        public IPurchaseGroup PurchaseGroup
        {
            get { return new OrgServices.ProgressivePurchasing.PurchaseGroupService(_internalContext); }
        }
        public IPurchaseContract PurchaseContract
        {
            get { return new OrgServices.ProgressivePurchasing.PurchaseContractService(_internalContext); }
        }
        public IPurchaseContractPeriod PurchaseContractPeriod
        {
            get { return new OrgServices.ProgressivePurchasing.PurchaseContractPeriodService(_internalContext); }
        }

        public IContractNomination ContractNomination
        {
            get
            {
                return new OrgServices.ProgressivePurchasing.ContractNominationService(_internalContext);
            }
        }
        public IAudit Audit
        {
            get { throw new NotImplementedException(); }
        }

        public IAccount Account
        {
            get { return new OrgServices.AccountService(_internalContext); }
        }

        public ITransaction Transactions
        {
            // Unlike the other services here, the transaction service takes a second constructor
            // argument, which is passed as null.
            get { return new OrgServices.Accounts.TransactionInstanceService(_internalContext, null); }
        }

        public ISite Site
        {
            get { return new OrgServices.SiteService(_internalContext); }
        }

        public ISiteHistory SiteHistory
        {
            get { throw new NotImplementedException(); }
        }

        public IInvoice Invoice
        {
            get { return new OrgServices.InvoiceService(_internalContext); }
        }

        public IPayment Payment
        {
            get { return new PaymentService(_internalContext); }
        }

        public IStatement Statement
        {
            get { return new OrgServices.StatementService(_internalContext); }
        }

        public IRateCard RateCard => throw new NotImplementedException();

        public IMeterData MeterData => throw new NotImplementedException();

        /// <summary>
        /// Event and Customer also receive the current org code, read from EntityOrg each time the
        /// property is accessed.
        /// </summary>
        public IEvent Event { get { return new OrgServices.EventService(_internalContext, _internalContext.EntityOrg.OrgCode); } }

        public IPortalFile PortalFile => new OrgServices.PortalFileService(_internalContext);
        public IProduct Product
        {
            get { throw new NotImplementedException(); }
        }

        public ITimeOfUse TimeOfUse
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        public ICalendar Calendar
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        public IBreakSet BreakSet
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        public IOption Option
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public IDashboard Dashboard
        {
            get { throw new NotImplementedException(); }
        }

        public IMetric Metric
        {
            get { throw new NotImplementedException(); }
        }

        public Task<SearchResult> SearchAsync(string text)
        {
            throw new NotImplementedException();
        }

        public INotification Notification
        {
            get { throw new NotImplementedException(); }
        }
        public IInteraction Interaction
        {
            get { throw new NotImplementedException(); }
        }
        public IServiceRequest ServiceRequest
        {
            get { throw new NotImplementedException(); }
        }

        public IJob Job => throw new NotImplementedException();
        public IJobRun JobRun => throw new NotImplementedException();
        public IBilling Billing => throw new NotImplementedException();

        public IDataPoint DataPoint => throw new NotImplementedException();

        public INote Note
        {
            get { return new OrgServices.NoteService(_internalContext); }
        }

        public ILabelEntitySelector Label
        {
            get { return new OrgServices.LabelEntitySelector(_internalContext); }
        }
        public ICustomer Customer
        {
            get { return new OrgServices.CustomerService(_internalContext, _internalContext.EntityOrg.OrgCode); }
        }
        public IWholeSalePrice WholeSalePrice
        {
            get { return new OrgServices.WholeSalePriceService(_internalContext); }
        }

        public IFileDownloadRequest FileDownloadRequest
        {
            get { return new OrgServices.Accounts.AccountInstanceFileDownloadRequestService(string.Empty, _internalContext); }
        }

        public IPurchaseGroupUser PurchaseGroupUsers
        {
            get { return new OrgServices.ProgressivePurchasing.PurchaseGroupUserService(_internalContext); }
        }
        public IPpDashboard PpDashboard
        {
            get { return new OrgServices.ProgressivePurchasing.DashboardService(_internalContext); }
        }

        public ISwapContract SwapContract => new OrgServices.ProgressivePurchasing.SwapContractService(_internalContext);

        public IPpProduct PpProducts
        {
            get
            {
                // This service comes from the CoreServices namespace rather than OrgServices,
                // though it still receives the org-scoped context.
                return new CoreServices.ProgressivePurchasing.PpProductService(_internalContext);
            }
        }
        public IOrgSetting OrgSetting
        {
            get { return new OrgServices.OrgSettingService(_internalContext); }
        }

        /// <summary>
        /// Explicit interface implementation, reachable only through an IOrgInstance reference and
        /// not through the class type.
        /// </summary>
        IUserAccount IOrgInstance.UserAccount
        {
            get { return new OrgServices.UserAccountService(_internalContext); }
        }
        public IPurchaseSwap PurchaseSwap
        {
            get
            {
                return new OrgServices.ProgressivePurchasing.PurchaseSwapService(_internalContext);
            }
        }
        public IAlert Alert
        {
            get { return new OrgServices.AlertService(_internalContext); }
        }
        /// <summary>
        /// Portal admins only, as creating an org; the new code must not be another org's.
        /// </summary>
        public async Task<OrgDataDto> UpdateAsync(OrgUpdateDto item)
        {
            // The admin check runs before validation and any query, so non-admins are refused
            // before their input is examined.
            if (!_internalContext.EntityLogin.IsAlsalioAdmin)
                throw new AlsalioAccessDeniedException();
            await new OrgUpdateDtoValidator().ValidateAndThrowAsync(item);
            var orgs = _internalContext.CoreRepo.Orgs.Items;
            // The duplicate check skips the current org, so resubmitting its own code passes. If
            // this org is 7 with code ABC, saving ABC again is allowed, but choosing a code
            // already held by org 9 throws.
            if (await orgs.AnyAsync(x => x.OrgCode == item.OrgCode && x.OrgId != _internalContext.EntityOrg.OrgId))
                throw new AlsalioArgumentException($"Org code '{item.OrgCode}' already exists");

            // The org is reloaded from the repository instead of using the cached EntityOrg, and
            // the new values are applied to this queried entity before saving.
            var org = await orgs.FirstAsync(x => x.OrgId == _internalContext.EntityOrg.OrgId);
            org.OrgCode = item.OrgCode;
            org.OrgName = item.OrgName;
            _internalContext.CoreRepo.Orgs.Update(org);
            await _internalContext.CoreRepo.SaveChangesAsync();
            // Replacing the cached org after saving means DataAsync, and any service built from
            // this context afterwards, see the new code and name.
            _internalContext.EntityOrg = org;
            return await DataAsync();
        }
    }
}
