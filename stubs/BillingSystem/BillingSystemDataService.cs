// STAND-IN: an org's own billing system (customers, accounts, contacts, sites, meter reads,
// invoices), which is outside this program. It answers the IExternal* members the portal service
// calls from its store (BillingStore, schema "billing") and writes account changes back to it.
// Members the portal never calls are not supported.
using System.Text.Json;
using BraroLio.Common.Exceptions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.ExternalOrgs;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models;
using BraroLio.Portal.Model.Models.ExternalOrgs;
using BraroLio.Portal.Model.Models.Graph;
using MeterData = BraroLio.Portal.Model.Models.MeterData;
using MeterDataRead = BraroLio.Portal.Model.Models.MeterDataRead;

namespace BraroLio.Stubs.BillingSystem;

public class BillingSystemDataService(string connection) : IExternalOrgDataService
{
    /// <summary>The value of the org setting ExternalOrgProvider that names this system.</summary>
    public const string ProviderName = "BillingSystem";

    internal BillingStore Open() => new(connection);

    public bool CanConnect()
    {
        using var db = Open();
        return db.Database.CanConnect();
    }

    public IExternalSite Site => new BillingSites(this);
    public IExternalAccount Account => new BillingAccounts(this);
    public IExternalReport Report => new BillingReports(this);
    public IExternalFinanceTransaction FinanceTransaction => throw new NotSupportedException();
    public IExternalInvoice Invoices => throw new NotSupportedException();
    public IExternalStatement Statements => throw new NotSupportedException();
    public IExternalPayments Payments => throw new NotSupportedException();
    public IExternalCustomer Customers => throw new NotSupportedException();
    public IExternalContact Contacts => throw new NotSupportedException();
}

internal class BillingSites(BillingSystemDataService system) : IExternalSite
{
    public IExternalSiteInstance this[string name] => new BillingSiteInstance(system, name);

    public async Task<QueryResult<SiteItemDto>> ListAsync(SiteQueryDto queryRequest, IEnumerable<string>? restrictedKeys = null)
    {
        await using var db = system.Open();
        var query = db.Sites.AsNoTracking();
        // Label members are kept lower-cased; site codes are matched without regard to case.
        var keys = restrictedKeys?.Select(x => x.ToLower()).ToList();
        // A null or empty key list puts no limit on the sites.
        if (keys is { Count: > 0 }) query = query.Where(x => keys.Contains(x.SiteCode.ToLower()));
        if (!string.IsNullOrWhiteSpace(queryRequest.SiteCode)) query = query.Where(x => x.SiteCode == queryRequest.SiteCode);
        if (!string.IsNullOrWhiteSpace(queryRequest.AccountNumber)) query = query.Where(x => x.AccountNumber == queryRequest.AccountNumber);
        if (!string.IsNullOrWhiteSpace(queryRequest.Network)) query = query.Where(x => x.NetworkCode == queryRequest.Network || x.NetworkName == queryRequest.Network);
        if (queryRequest.LifeSupport.HasValue) query = query.Where(x => x.LifeSupport == queryRequest.LifeSupport);
        if (!string.IsNullOrWhiteSpace(queryRequest.PhysicalAddress))
            query = query.Where(x => EF.Functions.ILike(x.Address + " " + x.Suburb + " " + x.State + " " + x.Postcode, $"%{queryRequest.PhysicalAddress}%"));
        if (!string.IsNullOrWhiteSpace(queryRequest.Search))
        {
            var search = $"%{queryRequest.Search}%";
            query = query.Where(x => EF.Functions.ILike(x.SiteCode, search) || EF.Functions.ILike(x.SiteName, search)
                                     || EF.Functions.ILike(x.AccountNumber ?? "", search)
                                     || EF.Functions.ILike(x.Address + " " + x.Suburb + " " + x.State + " " + x.Postcode, search));
        }

        var result = new QueryResult<SiteItemDto>(queryRequest) { TotalCount = await query.CountAsync() };
        if (queryRequest.CountOnly) return result;
        var sites = await query.OrderBy(x => x.SiteCode).Skip(result.Skip()).Take(result.Take()).ToListAsync();
        result.Items = sites.Select(x => new SiteItemDto
        {
            SiteCode = x.SiteCode,
            SiteName = x.SiteName,
            AccountNumber = x.AccountNumber ?? string.Empty,
            Network = x.NetworkName ?? x.NetworkCode ?? string.Empty,
            LifeSupport = x.LifeSupport,
            PhysicalAddress = BillingSiteInstance.Address(x),
        }).ToList();
        return result;
    }

    public Task<List<CisDayRecordDto>> GetCisDayRecordsAsync(string siteCode, DateTime fromDate, DateTime toDate) => throw new NotSupportedException();
    public Task<List<CisMeterDataRecordDto>> GetIntervalReadMeterDataAsync(string siteCode, DateTime fromDate, DateTime toDate) => throw new NotSupportedException();
    public Task<List<TouLookupDto>> GetTouLookupAsync(string accountNumber, DateTime fromDate, DateTime toDate) => throw new NotSupportedException();
    public Task<List<CisMeterDataRecordDto>> GetBasicReadMeterDataAsync(string siteCode, DateTime fromDate, DateTime toDate) => throw new NotSupportedException();
}

internal class BillingSiteInstance(BillingSystemDataService system, string siteCode) : IExternalSiteInstance
{
    internal static string Address(BillingSite site) =>
        string.Join(", ", new[] { site.Address, site.Suburb, $"{site.State} {site.Postcode}".Trim() }.Where(x => !string.IsNullOrWhiteSpace(x)));

    private async Task<BillingSite> FindAsync(BillingStore db) =>
        await db.Sites.AsNoTracking().FirstOrDefaultAsync(x => x.SiteCode == siteCode)
        ?? throw new AlsalioNotFoundException($"Site {siteCode} not found");

    public async Task<SiteDataDto> DataAsync()
    {
        await using var db = system.Open();
        var site = await FindAsync(db);
        var account = await db.Accounts.AsNoTracking().FirstOrDefaultAsync(x => x.AccountNumber == site.AccountNumber);
        var meters = await db.MeterReads.AsNoTracking().Where(x => x.SiteCode == siteCode)
            .Select(x => new { x.MeterSerial, x.Channel, x.ChannelType, x.IntervalMinutes }).Distinct().ToListAsync();
        return new SiteDataDto
        {
            SiteCode = site.SiteCode,
            SiteName = site.SiteName,
            AccountNumber = site.AccountNumber,
            AccountName = account?.AccountName,
            DataAgentCode = site.DataAgentCode,
            DataAgentName = site.DataAgentName,
            NetworkCode = site.NetworkCode,
            NetworkName = site.NetworkName,
            MeterTypeCode = site.MeterTypeCode,
            ReadTypeCode = site.ReadTypeCode,
            SiteAddress = Address(site),
            LifeSupport = site.LifeSupport,
            SensitiveLoad = site.SensitiveLoad,
            PhysicalAddress = new AddressPhyscial { AddressLine = [site.Address ?? ""], City = site.Suburb ?? "", State = site.State ?? "", PostCode = site.Postcode ?? "" },
            ConfigData = new SiteConfigData
            {
                Roles = [["Network", site.NetworkCode ?? "", site.NetworkName ?? ""], ["Meter Data Provider", site.DataAgentCode ?? "", site.DataAgentName ?? ""]],
                Meters = meters.Select(x => x.MeterSerial).Distinct().Select(x => (IEnumerable<string>)[x, site.MeterTypeCode ?? ""]).ToList(),
                MeterRegisters = meters.Select(x => (IEnumerable<string>)[x.MeterSerial, x.Channel, x.ChannelType.ToString(), x.IntervalMinutes.ToString()]).ToList(),
            },
        };
    }

    public Task<SiteDataDto> UpdateAsync(SiteUpdateDto updateDto) => throw new NotSupportedException();

    /// <summary>
    /// The reads of one meter (by serial) of the site from fromDate up to the end of toDate's day;
    /// the site code as the meter name takes every meter of the site. One device per meter channel.
    /// </summary>
    public async Task<MeterData> GetMeterDataAsync(string meterName, DateTime fromDate, DateTime toDate)
    {
        await using var db = system.Open();
        // This is the midnight after toDate's day, so a toDate at any hour still takes every read
        // of its day, with the end kept exclusive.
        var end = toDate.Date.AddDays(1);
        var reads = await db.MeterReads.AsNoTracking()
            .Where(x => x.SiteCode == siteCode && (meterName == siteCode || x.MeterSerial == meterName)
                        && x.ReadTime >= fromDate && x.ReadTime < end)
            .OrderBy(x => x.ReadTime).ToListAsync();
        return new MeterData
        {
            Devices = reads.GroupBy(x => new { x.MeterSerial, x.Channel, x.ChannelType, x.IntervalMinutes }).Select(g => new MeterDataDevice
            {
                Site = siteCode,
                MeterSerial = g.Key.MeterSerial,
                Channel = g.Key.Channel,
                MeterRegister = g.Key.Channel,
                ChannelType = g.Key.ChannelType,
                IntervalMinutes = g.Key.IntervalMinutes,
                UnitOfMeasure = MeterDataUnit.kWh,
                OriginalUnitOfMeasure = MeterDataUnit.kWh,
                ReadType = MeterReadType.IntervalMeterRead,
                // Energy exported is handed negative: Portal.Service tells consumption from generation by the sign.
                Reads = g.Select(x => new MeterDataRead { ReadDateTime = x.ReadTime, Value = x.ChannelType == MeterChannelType.ActiveEnergyExport ? -x.Value : x.Value, QualityCode = x.Quality }).ToArray(),
            }).ToArray()
        };
    }

    public Task<MeterData> GetMeterDataSummaryAsync(DateTime start, DateTime end) => throw new NotSupportedException();

    /// <summary>
    /// The site's parties, its connection, and one meter node per meter channel, linked to the site.
    /// </summary>
    public async Task<DiagramDto> GetDiagram(IStorageProvider storageProvider)
    {
        await using var db = system.Open();
        var site = await FindAsync(db);
        var since = DateTime.Today.AddDays(-30);
        var channels = await db.MeterReads.AsNoTracking().Where(x => x.SiteCode == siteCode)
            .GroupBy(x => new { x.MeterSerial, x.Channel })
            .Select(g => new { g.Key.MeterSerial, g.Key.Channel, Days = g.Select(x => x.ReadTime.Date).Distinct().Count(), Total = g.Sum(x => x.Value) })
            .ToListAsync();
        // A total of 300 over 7 days gives 42.86; no days gives "0" rather than a division by
        // zero.
        var averageDailyLoad = (decimal total, int days) => days == 0 ? "0" : Math.Round(total / days, 2).ToString();

        // House information takes the day count of the channel with the most distinct days.
        // DefaultIfEmpty gives 0 when the site has no reads, where Max on an empty sequence would
        // throw.
        var nodes = new List<Node>
        {
            Party(1, SiteNodeType.LNSP, site.NetworkCode, site.NetworkName),
            Party(2, SiteNodeType.MDP, site.DataAgentCode, site.DataAgentName),
            new() { Id = 3, Type = SiteNodeType.ConnectionDetails.ToString(), Attributes = new()
            {
                ["DLF"] = "DLF", ["DLFvalue"] = site.Dlf?.ToString() ?? "", ["TNI"] = "TNI", ["TransmissionValue"] = site.Tni ?? "", ["Active"] = "Active",
            } },
            new() { Id = 4, Type = SiteNodeType.HouseInformation.ToString(), Attributes = new()
            {
                ["HouseType"] = site.SiteName, ["MeterType"] = site.MeterTypeCode ?? "",
                ["AvgDailyLoad"] = averageDailyLoad(channels.Sum(x => x.Total), channels.Select(x => x.Days).DefaultIfEmpty().Max()),
            } },
        };
        // Meter ids start at 10 so they stay clear of the four fixed nodes.
        nodes.AddRange(channels.Select((x, i) => new Node { Id = 10 + i, Type = SiteNodeType.Meter.ToString(), Attributes = new()
        {
            ["NetworkTariffCode"] = "", ["Suffix"] = x.Channel, ["Active"] = "Active", ["SerialNumber"] = x.MeterSerial,
            ["RegisterId"] = x.Channel, ["ControlledLoad"] = "", ["InstallationTypeCode"] = site.MeterTypeCode ?? "", ["Tou"] = "",
            ["UnitsOfMeasure"] = MeterDataUnit.kWh.ToString(), ["AvgDailyLoad"] = averageDailyLoad(x.Total, x.Days), ["NetworkAdditionalInformation"] = "",
        } }));
        // Every other node is linked from the house information node (id 4).
        return new DiagramDto
        {
            Nodes = nodes,
            Vertex = nodes.Where(x => x.Id != 4).Select(x => new Vertex { SourceNode = 4, TargetNode = x.Id }).ToList(),
        };
    }

    private static Node Party(int id, SiteNodeType role, string? party, string? name) => new()
    {
        Id = id,
        Type = SiteNodeType.SiteInformation.ToString(),
        Attributes = new()
        {
            ["Role"] = role.ToString(), ["Party"] = party ?? "", ["FileName"] = "", ["faults"] = "",
            ["ParticipantName"] = name ?? "", ["Website"] = "",
        }
    };
}

internal class BillingAccounts(BillingSystemDataService system) : IExternalAccount
{
    public IExternalAccountInstance this[string name] => new BillingAccountInstance(system, name);

    /// <summary>
    /// The top accounts (no parent), or the children of the given account.
    /// </summary>
    public async Task<TreeQueryResult<AccountNodeDto>> HierarchyAsync(int? parentAccountId = null)
    {
        await using var db = system.Open();
        // EF Core turns a null parentAccountId into IS NULL here, so calling with no argument
        // gives the top accounts.
        var accounts = await db.Accounts.AsNoTracking().Where(x => x.ParentAccountId == parentAccountId && x.Status != "Cancelled")
            .OrderBy(x => x.AccountNumber).ToListAsync();
        return new TreeQueryResult<AccountNodeDto> { Items = await NodesAsync(db, accounts) };
    }

    /// <summary>
    /// The account (by id or number) and every account below it, parents before children.
    /// </summary>
    public async Task<TreeQueryResult<AccountNodeDto>> HierarchyAllAsync(string parentAccountId)
    {
        await using var db = system.Open();
        var all = await db.Accounts.AsNoTracking().Where(x => x.Status != "Cancelled").ToListAsync();
        var root = all.FirstOrDefault(x => x.AccountNumber == parentAccountId || x.AccountId.ToString() == parentAccountId)
                   ?? throw new AlsalioNotFoundException($"Account {parentAccountId} not found");
        var tree = new List<BillingAccount>();
        // Breadth-first: each level of the tree is listed before the next, and the children of one
        // parent come in account-number order.
        var next = new Queue<BillingAccount>([root]);
        while (next.TryDequeue(out var account))
        {
            tree.Add(account);
            foreach (var child in all.Where(x => x.ParentAccountId == account.AccountId).OrderBy(x => x.AccountNumber)) next.Enqueue(child);
        }
        return new TreeQueryResult<AccountNodeDto> { Items = await NodesAsync(db, tree) };
    }

    private static async Task<List<AccountNodeDto>> NodesAsync(BillingStore db, List<BillingAccount> accounts)
    {
        var ids = accounts.Select(x => (int?)x.AccountId).ToList();
        var parents = await db.Accounts.Where(x => ids.Contains(x.ParentAccountId)).Select(x => x.ParentAccountId).Distinct().ToListAsync();
        return accounts.Select(x => new AccountNodeDto
        {
            AccountId = x.AccountId,
            AccountNumber = x.AccountNumber,
            AccountName = x.AccountName,
            PhysicalAddress = BillingAccountInstance.SiteAddress(x),
            SiteCode = x.SiteCode,
            ParentAccountId = x.ParentAccountId,
            IsHasChild = parents.Contains(x.AccountId),
        }).ToList();
    }

    public Task<List<ExternalAccountItemDto>> GetChildAccountsForCustomer(string customerCode) => throw new NotSupportedException();
    public Task<ExternalAccountDataDto> GetAccountAsync(int accountId) => throw new NotSupportedException();
    public Task<ExternalAccountDataDto> GetAccountAsync(string accountNumber) => throw new NotSupportedException();
    public Task<List<ExternalMeterDataSiteDto>> GetActualStartDateAsync() => throw new NotSupportedException();
    public Task<QueryResult<AccountItemDto>> ListAsync(AccountQueryDto queryRequest) => throw new NotSupportedException();
    public Task<List<AccountRecordDto>> GetAccountRecordsAsync() => throw new NotSupportedException();
}

internal class BillingAccountInstance(BillingSystemDataService system, string accountNumber) : IExternalAccountInstance
{
    internal static string SiteAddress(BillingAccount x) =>
        string.Join(", ", new[] { x.SiteAddress, x.SiteSuburb, $"{x.SiteState} {x.SitePostcode}".Trim() }.Where(s => !string.IsNullOrWhiteSpace(s)));

    public async Task<AccountDataDto> DataAsync()
    {
        await using var db = system.Open();
        return await DataAsync(db, await FindAsync(db));
    }

    /// <summary>
    /// Tracked, unlike the other reads, so the changes UpdateAsync makes to the account are saved
    /// by SaveChangesAsync.
    /// </summary>
    private async Task<BillingAccount> FindAsync(BillingStore db) =>
        await db.Accounts.FirstOrDefaultAsync(x => x.AccountNumber == accountNumber && x.Status != "Cancelled")
        ?? throw new AlsalioNotFoundException($"Account {accountNumber} not found");

    /// <summary>
    /// Checks the change as the portal's own form does, then writes the fields the change carries to the
    /// account and its primary contact (made when the account has none); a null field, or an address with
    /// no parts, is kept.
    /// </summary>
    public async Task<AccountDataDto> UpdateAsync(AccountUpdateDto updateDto)
    {
        var check = await new AccountUpdateDtoValidator().ValidateAsync(updateDto);
        if (!check.IsValid) throw new ArgumentException(string.Join(" ", check.Errors.Select(x => x.ErrorMessage)));
        await using var db = system.Open();
        var account = await FindAsync(db);
        account.SiteNickName = updateDto.SiteNickName ?? account.SiteNickName;
        account.AccessDetails = updateDto.AccessDetails ?? account.AccessDetails;
        account.Hazard = updateDto.Hazard ?? account.Hazard;
        if (updateDto.BillingAddressDetail is { } address && new[] { StreetLine(address), address.SingleLineAddress,
                address.SuburbOrPlaceOrLocality, address.State, address.PostCode }.Any(x => !string.IsNullOrWhiteSpace(x)))
        {
            // The street line built from the parts wins; SingleLineAddress is used only when the
            // parts give no street line.
            account.BillingAddressLine = StreetLine(address) is { Length: > 0 } line ? line : address.SingleLineAddress;
            account.BillingSuburb = address.SuburbOrPlaceOrLocality;
            account.BillingState = address.State;
            account.BillingPostcode = address.PostCode;
        }
        else if (!string.IsNullOrWhiteSpace(updateDto.BillingAddress))
            account.BillingAddressLine = updateDto.BillingAddress;

        var contact = await db.Contacts.FirstOrDefaultAsync(x => x.AccountNumber == accountNumber && x.IsPrimary);
        // A primary contact is made only when the change brings a non-empty e-mail, phone or
        // mobile.
        if (contact is null && (updateDto.PrimaryContactEmail is { Length: > 0 } || updateDto.PhoneNumber is { Length: > 0 } || updateDto.Mobile is { Length: > 0 }))
            db.Contacts.Add(contact = new BillingContact { AccountNumber = accountNumber, Name = account.AccountName, IsPrimary = true });
        if (contact is not null)
        {
            if (updateDto.PrimaryContactEmail is not null) contact.Email = updateDto.PrimaryContactEmail;
            contact.Phone = updateDto.PhoneNumber ?? contact.Phone;
            contact.Mobile = updateDto.Mobile ?? contact.Mobile;
        }
        await db.SaveChangesAsync();
        return await DataAsync(db, account);
    }

    /// <summary>
    /// The street line of an address's parts, e.g. "4/20 Dockside Dr" (the suburb, state and postcode are
    /// kept in their own columns).
    /// </summary>
    private static string StreetLine(AddressUpdateDto a) => string.Join(" ",
        new[] { (a.FlatOrUnitNumber is { Length: > 0 } unit ? unit + "/" : "") + (a.HouseNumber > 0 ? $"{a.HouseNumber}{a.HouseNumberSuffix}" : ""),
            a.StreetName, a.StreetType, a.StreetSuffix }.Where(x => !string.IsNullOrWhiteSpace(x)));

    private static async Task<AccountDataDto> DataAsync(BillingStore db, BillingAccount account)
    {
        var customer = await db.Customers.AsNoTracking().FirstOrDefaultAsync(x => x.CustomerNumber == account.CustomerNumber);
        var parent = await db.Accounts.AsNoTracking().FirstOrDefaultAsync(x => x.AccountId == account.ParentAccountId);
        var contacts = await db.Contacts.AsNoTracking().Where(x => x.AccountNumber == account.AccountNumber).OrderByDescending(x => x.IsPrimary).ToListAsync();
        var lastInvoice = await db.Invoices.AsNoTracking().Where(x => x.AccountNumber == account.AccountNumber).OrderByDescending(x => x.IssueDate).FirstOrDefaultAsync();
        return new AccountDataDto
        {
            AccountId = account.AccountId,
            AccountNumber = account.AccountNumber,
            AccountName = account.AccountName,
            AccountStatus = account.Status,
            AccountBalance = account.Balance,
            ParentAccountId = account.ParentAccountId,
            ParentAccountNumber = parent?.AccountNumber ?? string.Empty,
            SiteCode = account.SiteCode ?? string.Empty,
            SiteNickName = account.SiteNickName ?? string.Empty,
            SiteSingleLineAddress = SiteAddress(account),
            SiteAddressLine = account.SiteAddress,
            SiteAddressSuburb = account.SiteSuburb,
            SiteAddressState = account.SiteState,
            SiteAddressPostCode = account.SitePostcode,
            BillingAddressee = account.BillingAddressee,
            BillingAddressLine = account.BillingAddressLine,
            BillingSuburbOrPlaceOrLocality = account.BillingSuburb,
            BillingStateOrTerritory = account.BillingState,
            BillingPostcode = account.BillingPostcode,
            BillingCountry = account.BillingCountry,
            BillingSingleLineAddress = string.Join(", ", new[] { account.BillingAddressLine, account.BillingSuburb, $"{account.BillingState} {account.BillingPostcode}".Trim() }
                .Where(s => !string.IsNullOrWhiteSpace(s))),
            CustomerCode = customer?.CustomerNumber ?? string.Empty,
            CustomerName = customer?.CustomerName ?? string.Empty,
            LastInvoiceAmount = lastInvoice?.Total,
            LastInvoiceDate = lastInvoice?.IssueDate,
            Contacts = contacts.Select(x => new ContactDataDto
            {
                ContactId = x.ContactId,
                FirstName = x.Name,
                Email = x.Email,
                Landline = x.Phone,
                Mobile = x.Mobile,
                ContactType = x.IsPrimary ? ContactType.PrimaryContact : default,
            }).ToList(),
        };
    }

    /// <summary>
    /// The account's invoices, newest first, one page of them.
    /// </summary>
    public async Task<QueryResult<InvoiceItemDto>> ListAsync(InvoiceQueryDto queryRequest)
    {
        await using var db = system.Open();
        var account = await FindAsync(db);
        var invoices = db.Invoices.AsNoTracking().Where(x => x.AccountNumber == account.AccountNumber);
        var result = new QueryResult<InvoiceItemDto>(queryRequest) { TotalCount = await invoices.CountAsync() };
        result.Items = (await invoices.OrderByDescending(x => x.IssueDate).Skip(result.Skip()).Take(result.Take()).ToListAsync())
            .Select(x => new InvoiceItemDto
            {
                AccountId = account.AccountId, AccountNumber = account.AccountNumber, SiteCode = account.SiteCode ?? string.Empty,
                InvoiceNumber = x.InvoiceNumber, IssueDate = x.IssueDate, DueDate = x.DueDate ?? x.IssueDate,
                PeriodFromDate = x.BilledFrom ?? x.IssueDate, PeriodToDate = x.BilledTo ?? x.IssueDate, Total = x.Total,
            }).ToList();
        return result;
    }
}

internal class BillingReports(BillingSystemDataService system) : IExternalReport
{
    /// <summary>The reports this billing system runs.</summary>
    internal static readonly string[] Names = ["AgedDebt"];

    public IExternalReportInstance this[string name] => new BillingReportInstance(name);

    /// <summary>
    /// AgedDebt: every account with its balance and last invoice; the query's Where carries the
    /// filters as JSON (ReportAgedDebtQueryDto: DayOverdue "min-max" with -1 for no end,
    /// AccountBalance as a minimum, the last invoice's billed-from/to range).
    /// </summary>
    public async Task<QueryResult<ReportItemDto>> ListAsync(ReportQueryDto queryRequest)
    {
        if (!Names.Contains(queryRequest.ReportName, StringComparer.OrdinalIgnoreCase))
            throw new AlsalioNotFoundException($"Report {queryRequest.ReportName} not found");
        // JsonSerializerOptions.Web reads property names without regard to case.
        var filter = string.IsNullOrWhiteSpace(queryRequest.Where)
            ? new ReportAgedDebtQueryDto()
            : JsonSerializer.Deserialize<ReportAgedDebtQueryDto>(queryRequest.Where, JsonSerializerOptions.Web) ?? new();

        await using var db = system.Open();
        var accounts = await db.Accounts.AsNoTracking().Where(x => x.Status != "Cancelled").OrderBy(x => x.AccountNumber).ToListAsync();
        // The latest invoice of each account by IssueDate; every invoice is read into memory to
        // find it.
        var invoices = (await db.Invoices.AsNoTracking().ToListAsync())
            .GroupBy(x => x.AccountNumber).ToDictionary(g => g.Key, g => g.OrderByDescending(x => x.IssueDate).First());
        var rows = accounts.Select(a =>
        {
            invoices.TryGetValue(a.AccountNumber, out var last);
            return new ReportAgedDebtItemDto
            {
                AccountName = a.AccountName, AccountNumber = a.AccountNumber, SiteCode = a.SiteCode,
                SupplyAddress = BillingAccountInstance.SiteAddress(a), State = a.SiteState, AccountBalance = a.Balance,
                LastInvoiceNumber = last?.InvoiceNumber, LastInvoiceIssueDate = last?.IssueDate, LastInvoiceTotal = last?.Total,
                LastInvoiceBilledFromDate = last?.BilledFrom, LastInvoiceBilledToDate = last?.BilledTo, LastInvoiceDueDate = last?.DueDate,
            };
        });
        // The comparison is strictly greater, so an account whose balance equals the given value
        // is left out.
        if (filter.AccountBalance.HasValue) rows = rows.Where(x => x.AccountBalance > filter.AccountBalance);
        // An account with no invoice, or with none of these dates, has null here, and the lifted
        // comparison is then false. So such an account drops out whenever this filter or the next
        // is given.
        if (filter.LastInvoiceBilledFromDate.HasValue) rows = rows.Where(x => x.LastInvoiceBilledFromDate >= filter.LastInvoiceBilledFromDate);
        if (filter.LastInvoiceBilledToDate.HasValue) rows = rows.Where(x => x.LastInvoiceBilledToDate <= filter.LastInvoiceBilledToDate);
        // The value is split at the first dash only. "30-60" keeps 30 to 60 days, and "90--1"
        // splits into 90 and -1, so it keeps 90 days and over. A value with no dash sets no day
        // filter, and a part that is not a number makes int.Parse throw.
        if (filter.DayOverdue?.Split('-', 2) is [var min, var max])
        {
            var from = int.Parse(min);
            var to = int.Parse(max) is var end && end >= 0 ? end : int.MaxValue;
            rows = rows.Where(x => x.DaysOverdue >= from && x.DaysOverdue <= to);
        }

        var list = rows.ToList();
        var result = new QueryResult<ReportItemDto>(queryRequest) { TotalCount = list.Count };
        result.Items = list.Skip(result.Skip()).Take(result.Take()).Cast<ReportItemDto>().ToList();
        return result;
    }
}

internal class BillingReportInstance(string name) : IExternalReportInstance
{
    /// <summary>
    /// A known report answers an empty ReportDataDto.
    /// </summary>
    public Task<ReportDataDto> DataAsync() => BillingReports.Names.Contains(name, StringComparer.OrdinalIgnoreCase)
        ? Task.FromResult(new ReportDataDto())
        : throw new AlsalioNotFoundException($"Report {name} not found");

    /// <summary>
    /// The update is ignored; it answers as DataAsync.
    /// </summary>
    public Task<ReportDataDto> UpdateAsync(ReportUpdateDto updateDto) => DataAsync();
}
