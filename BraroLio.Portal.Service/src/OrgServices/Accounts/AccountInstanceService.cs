/*
 * Serves one account, found by account number within the caller's organisation and excluding
 * cancelled accounts, as a single entry point to its data, labels, hierarchy, usage summary and
 * related services. The constructor builds one filtered query with contacts, parent and customer
 * eagerly loaded, and checks view access against it; most methods re-run that query and repeat the
 * check. Sub-services such as invoices, documents, transactions and file download requests are
 * created fresh on each property read and share the same context and account number. Labels are
 * held per owning user and org, and membership is keyed by the lower-cased account number, so
 * reads, adds and deletes all lower-case it the same way.
 */
using Common.Exceptions;
using Common.Extensions;
using Microsoft.EntityFrameworkCore;

using Microsoft.IdentityModel.Tokens;
using BraroLio.Common;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Service.OrgServices.Base;

using BraroLio.Portal.Service.ExtensionMethods;
using BraroLio.Portal.Service.OrgServices.Data;
using Account = BraroLio.Portal.Model.Entities.Account;

namespace BraroLio.Portal.Service.OrgServices.Accounts;

public class AccountInstanceService : AccountCustomerBaseService, IAccountInstance
{
    private readonly string _accountNumber;
    /// <summary>
    /// Deferred query, so each FirstOrDefault or FirstOrDefaultAsync on it goes back to the
    /// database and sees current data.
    /// </summary>
    private readonly IQueryable<Account> _accounts;
    private readonly int _orgId;
    /// <summary>
    /// Captured once at construction; empty when no matching account exists.
    /// </summary>
    private readonly string siteCode;
    private readonly int _userId;


    public ILabel AccountLabel => new LabelService(_internalContext, "Account");

    internal AccountInstanceService(string accountNumber, InternalContext internalContext) : base(internalContext)
    {
        _accountNumber = accountNumber;
        _userId = _internalContext!.UserItemDto.UserId;
        _orgId = _internalContext!.EntityOrg.OrgId;

        _accounts = _internalContext.CoreRepo.Accounts.Items
               .Include(x => x.ContactLinks)
               .ThenInclude(x => x.Contact)
               .Include(x => x.ParentAccount)
               .Include(x => x.Customer)
               .ThenInclude(x => x.UserCustomers)
               .Where(x => x.AccountNumber == _accountNumber && x.OrgId == _internalContext.EntityOrg.OrgId && x.AccountStatus != "Cancelled");

        // The base class's view check runs before any member can be used; this executes the query,
        // and the site code lookup below executes it a second time.
        IsUserAbleToViewAccount(_accounts.FirstOrDefault(), _accountNumber);

        siteCode = _accounts.FirstOrDefault()?.SiteCode ?? "";
    }

    public IDataFactory Data => new AccountDataFactoryService(_internalContext, _accountNumber);

    public IAccountInstance Parent => throw new NotImplementedException();

    /// <summary>
    /// Uses the site code captured at construction, so a missing account yields a site service
    /// built with an empty code.
    /// </summary>
    public ISiteInstance Site => new SiteInstanceService(siteCode, _internalContext);

    public IAccount Accounts => throw new NotImplementedException();

    public ISite Sites => throw new NotImplementedException();

    public IPayment Payments => throw new NotImplementedException();

    public IStatement Statements => throw new NotImplementedException();

    public IInvoice Invoices => new AccountInstanceInvoiceService(_accountNumber, _internalContext);

    public IAccountProduct AccountProducts => throw new NotImplementedException();

    public IAccountDocument Documents => new AccountDocumentService(_internalContext, _orgId, _accountNumber);

    public ITransaction Transactions => new TransactionInstanceService(_internalContext, _accountNumber);

    public IProduct Products => throw new NotImplementedException();

    public IRateCard RateCards => throw new NotImplementedException();

    public IAudit Audits => throw new NotImplementedException();

    public IOption Options => throw new NotImplementedException();

    public IInteraction Interactions => throw new NotImplementedException();

    public IServiceRequest ServiceRequests { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

    public IBillingInstance Billing => throw new NotImplementedException();

    public IFileDownloadRequest FileDownloadRequest => new AccountInstanceFileDownloadRequestService(_accountNumber, _internalContext);

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Re-reads the account and re-checks access, converts it through the explicit cast to
    /// AccountDataDto, then appends the labels the current user has put on it.
    /// </summary>
    public async Task<AccountDataDto> DataAsync()
    {
        var account = await _accounts.FirstOrDefaultAsync();
        IsUserAbleToViewAccount(account, _accountNumber);
        var resp = (AccountDataDto)account!;
         // Labels of entity type "Account" in this org, owned by the current user, that have a
         // membership row whose key equals the lower-cased account number; each matching
         // membership row contributes its label.
         resp.Labels.AddRange(
         await LabelItemDto.Select(_internalContext.CoreRepo.Labels.Items
             .Include(x => x.OwnerUser)
             .ThenInclude(x => x.Login)
             .Join(_internalContext.CoreRepo.LabelMembers.Items, labels => labels.LabelId, members => members.LabelId, (labels, members) => new { labels, members })
             .Where(x => x.labels.LabelEntityTypeName == "Account" 
             && x.labels.OrgId == _orgId 
             && x.members.MemberKey == _accountNumber.ToLower() 
             && x.labels.OwnerUserId == _userId)
             .Select(n => n.labels))
             .ToListAsync()
         );

        return resp;
    }

    public async Task<AccountHierarchyDto> AccountHierarchyAsync()
    {
        var coreRepo = _internalContext.CoreRepo;

        var item = await _accounts.FirstOrDefaultAsync();

        IsUserAbleToViewAccount(item, _accountNumber);

        // Path holds slash-separated account numbers starting at the root, so its first segment is
        // the root: a path of "A100/B200/C300" gives a root of "A100".
        var path = item?.Path ?? string.Empty;
        var rootAccountNumber = path.Split('/').Length != 0 ? path.Split("/")[0] : string.Empty;

        // Reached when the account is missing or its path is empty.
        if (string.IsNullOrEmpty(rootAccountNumber))
        {
            return new AccountHierarchyDto();
        }

        // Loads the root itself and every account whose path lies under it, within this org only.
        var allAccounts = await coreRepo.Accounts.Items
                                .AsNoTracking()
                                .Where(x => x.OrgId == _orgId && (x.Path == rootAccountNumber || x.Path.StartsWith(rootAccountNumber + "/")))
                                .ToListAsync();

        // Builds a node with its subtree for every loaded account, then keeps the one with no
        // parent; the result is null if every loaded account has a parent.
        return allAccounts.Select(n => new AccountHierarchyDto
        {
            AccountId = n.AccountId,
            AccountNumber = n.AccountNumber,
            AccountName = n.AccountName,
            PhysicalAddress = n.SingleLineAddress,
            SiteCode = n.SiteCode,
            ParentAccountId = n.ParentAccountId,
            Childs = GetTree(allAccounts, n.AccountId)
        }).FirstOrDefault(x => x.ParentAccountId == null);
    }

    /// <summary>
    /// Recursively collects the children of one account. A cycle in the parent links would recurse
    /// without end.
    /// </summary>
    private static List<AccountHierarchyDto> GetTree(List<Account> accounts, int accountId)
    {
        var childs = accounts.Where(x => x.ParentAccountId == accountId).ToList();

        // Leaf accounts get an empty list rather than null.
        if (childs.Count == 0)
        {
            return [];
        }
        return childs.Select(x => new AccountHierarchyDto
        {
            AccountId = x.AccountId,
            AccountNumber = x.AccountNumber,
            AccountName = x.AccountName,
            ParentAccountId = x.ParentAccountId,
            PhysicalAddress = x.SingleLineAddress,
            SiteCode = x.SiteCode,
            Childs = GetTree(accounts, x.AccountId)
        }).ToList();
    }

    public async Task<AccountSummaryDto> GetAccountSummaryAsync()
    {
        // Balances that are null are reported as zero; the other amounts are copied as they stand.
        var account = await _accounts.FirstOrDefaultAsync();
        IsUserAbleToViewAccount(account, _accountNumber);

        var resp = new AccountSummaryDto
        {
            AccountId = account!.AccountId,
            AccountNumber = account.AccountNumber,
            AccountBalance = account.AccountBalance ?? 0,
            AccountBalanceOverDue = account.AccountBalanceOverDue ?? 0,
            PreviousAmount = account.PreviousInvoiceAmount,
            LastAmount = account.LastInvoiceAmount,
            EstimatedConsumption = account.ContractedConsumption,
            DueDate = account.DueDate
        };

        // Only reads whose quality is flagged as actual count towards usage, and the id list is
        // sent into the next query as a Contains filter.
        var actualReadQualityIds = await _internalContext.CoreRepo.MeterDataQualities.Items.Where(n => n.IsActual).Select(n => n.MeterDataQualityId).ToListAsync();

        var startOfYearDate = DateTime.UtcNow.StartOfYear();

        // Reads for this account dated from 1 January UTC of the current year onward.
        var usageData = _internalContext.CoreRepo.MeterReads.Items
            .Where(n => n.AccountId == account.AccountId && n.ReadDate >= startOfYearDate && actualReadQualityIds.Contains((byte)n.ReadQuality))
            .Select(n => new { RegisterChannel = n.Channel, Value = n.ReadValue });

        var usageDataList = await usageData.ToListAsync();

        // Groups the loaded reads by the first character of their channel and sums each group's
        // values in memory.
        var groupedUsageData = usageDataList.GroupBy(n => n.RegisterChannel.Substring(0, 1)).Select(n => new
        {
            RegisterChannelKey = n.Key,
            Value = n.Sum(x => x.Value)
        }).ToList();

        // Only the "E" and "B" groups count, and a missing group adds zero; for example, "E"
        // summing to 300 and "B" to 60 gives a total of 360.
        var readTotal = ((groupedUsageData.FirstOrDefault(n => n.RegisterChannelKey == "E")?.Value ?? 0m)
            + (groupedUsageData.FirstOrDefault(n => n.RegisterChannelKey == "B")?.Value ?? 0m)) * 1.0m;


        // Days since 1 January UTC, counted as at least one so 1 January itself does not divide
        // by zero.
        var usageAverage = readTotal / Math.Max(1, (DateTime.UtcNow - startOfYearDate).Days);

        // A negative average clears the estimate instead of projecting a negative yearly figure.
        if (usageAverage < 0)
        {
            resp.EstimatedConsumption = null;
        }
        else
        {
            // The day of year of 31 December is 365 or 366, so the daily average scales to a full
            // year: 360 over 36 days gives 10 per day, and 10 × 365 gives 3650.
            resp.EstimatedConsumption = usageAverage * new DateTime(DateTime.Now.Year, 12, 31).DayOfYear;
        }

        return resp;
    }

    public Task<AccountDataDto> UpdateAsync(AccountUpdateDto item)
    {
        // Hands the update to the org service's account indexer for the same account number.
        return _internalContext.OrgService.Account[_accountNumber].UpdateAsync(item);
    }

    async Task ILabelSupportedEntityInstance<AccountDataDto>.AddLabel(LabelItemDto labelDto)
    {
        // Access here is checked through the org service, not the base class's check used by the
        // read methods.
        if (!_internalContext.OrgService.CanViewAccount(_accountNumber))
        {
            throw new AlsalioAccessDeniedException();
        }

        // Labels are looked up by name per user, org and entity type, so two users can each own a
        // label of the same name.
        var existingLabel = await _internalContext.CoreRepo.Labels.Items.FirstOrDefaultAsync(x => x.LabelName == labelDto.LabelName
            && x.LabelEntityTypeName == "Account"
            && x.OwnerUserId == _userId
            && x.OrgId == _orgId);

        int labelId = 0;

        if (existingLabel == null)
        {
            // A label is created when the user has none of this name; its description is set to
            // the name.
            var createdLabel = await AccountLabel.CreateAsync(new LabelCreateDto
            {
                Colour = labelDto.LabelColor,
                LabelName = labelDto.LabelName,
                LabelDescription = labelDto.LabelName,
                ReadOnlyLabel = false
            });

            labelId = createdLabel.LabelID;
        }
        else
        {
            labelId = existingLabel.LabelId;
        }

        // Skips adding a membership the account already has, so adding the same label twice leaves
        // one row.
        bool valueExists = await _internalContext.CoreRepo.LabelMembers.Items
            .AnyAsync(x => x.LabelId == labelId
                && x.MemberKey == _accountNumber.ToLower());

        if (valueExists)
        {
            return;
        }

        var labelMember = new LabelMember
        {
            LabelId = labelId,
            MemberKey = _accountNumber.ToLower()
        };

        _internalContext.CoreRepo.LabelMembers.Add(labelMember);

        // The new membership is only written when changes are saved here.
        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    /// <summary>
    /// Removes this account's memberships in the user's labels with the given name; the labels
    /// themselves stay, and when nothing matches the save runs with no pending changes.
    /// </summary>
    async Task ILabelSupportedEntityInstance<AccountDataDto>.DeleteLabel(string labelValue)
    {
        if (!_internalContext.OrgService.CanViewAccount(_accountNumber))
        {
            throw new AlsalioAccessDeniedException();
        }

        var labels = await _internalContext.CoreRepo.Labels.Items
            .Join(_internalContext.CoreRepo.LabelMembers.Items, labels => labels.LabelId, members => members.LabelId, (labels, members) => new { labels, members })
            .Where(x => x.labels.LabelName == labelValue
             && x.labels.LabelEntityTypeName == "Account"
             && x.labels.OrgId == _orgId
             && x.members.MemberKey == _accountNumber.ToLower()
             && x.labels.OwnerUserId == _userId).Select(n => n.members).ToListAsync();

        // Each membership row is marked for deletion one by one, and all of them are written by
        // the single save that follows.
        foreach (var label in labels)
        {
            _internalContext.CoreRepo.LabelMembers.Delete(label);
        }

        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    public async Task<DiagramDto> GetDiagram(string requestType)
    {
        // The request type is lower-cased before it is compared to the description of the Site
        // diagram type, which is the only type handled; any other value throws.
        if (requestType.ToLower() == DiagramType.Site.GetDescription())
        {
            return await Site.GetDiagram();
        }

        throw new Exception("RequestType is not defined");
    }
}
