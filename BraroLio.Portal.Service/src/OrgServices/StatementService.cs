/*
 * Builds one organisation's statements as a deferred query, with outstanding and overdue totals
 * taken from their invoices, and serves paged, filtered and sorted lists from it. The constructor
 * builds _statementQuery through GetStatements and, for users who are neither admin nor owner,
 * narrows it to their assigned accounts. ListAsync projects each row to a StatementItemDto, then
 * runs ApplyFilter, ApplySort and paging. Nothing reaches the database until Any, CountAsync or
 * ToListAsync runs.
 */
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model;
using BraroLio.Portal.Service.OrgServices.Base;
using Humanizer;

namespace BraroLio.Portal.Service.OrgServices;

public class StatementService : AccountCustomerBaseService, IStatement
{
    /// <summary>
    /// Every listing starts from this query, so the account restriction added in the constructor
    /// applies to all of them.
    /// </summary>
    private readonly IQueryable<StatementDataDto> _statementQuery;
    public StatementService(InternalContext internalContext) : base(internalContext)
    {
        // GetStatements reads _internalContext, so it must run after the base constructor has set
        // it.
        _statementQuery = GetStatements();

        if (!internalContext.UserItemDto.IsAdmin && !internalContext.UserItemDto.IsOwner)
        {
            // Each entry's Value is a collection of account numbers, and they are flattened into
            // one set. For example, entries holding {A1, A2} and {A2} give {A1, A2}. An empty set
            // leaves the user with no statements.
            var accountNumbers = GetListAccountAssignToUserAsync().Result.Select(x => x.Value).SelectMany(z => z).ToHashSet();
            _statementQuery = _statementQuery.Where(x => accountNumbers.Contains(x.AccountNumber));
        }

    }
    //IEntity
    #region
    public IStatementInstance this[string statementNumber] => new StatementServiceInstance(statementNumber, _internalContext);

    public IStatementInstance this[int id] => throw new NotImplementedException();

    public Task<StatementDataDto> CreateAsync(StatementUpdateDto item)
    {
        throw new NotImplementedException();
    }


    public Task<TreeQueryResult<StatementNodeDto>> HierarchyAsync()
    {
        throw new NotImplementedException();
    }

    public Task<TreeQueryResult<StatementNodeDto>> HierarchyAsync(StatementQueryDto queryRequest)
    {
        throw new NotImplementedException();
    }

    public MetaData Info()
    {
        throw new NotImplementedException();
    }


    public async Task<QueryResult<StatementItemDto>> ListAsync(StatementQueryDto queryRequest)
    {
        // A null request falls back to default settings, and the parameterless ListAsync relies on
        // this.
        queryRequest ??= new StatementQueryDto();

        var result = new QueryResult<StatementItemDto>
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };
        // A missing due date becomes DateTime.MinValue, so such a statement falls outside any
        // due-date range that starts later.
        var statementsList = _statementQuery.Select(a => new StatementItemDto
        {
            TotalAmount = a.TotalAmount,
            Outstanding = a.Outstanding,
            OverDue = a.OverDue,
            AccountNumber = a.AccountNumber,
            OrgCode = a.OrgCode,
            IssueDate = a.IssueDate,
            DueDate = a.DueDate ?? DateTime.MinValue,
            StatementNumber = a.StatementNumber,
            Files = a.Files,
            Status = a.StatementStatus
        }).AsQueryable();

        // On an empty source the result carries only the page settings, and TotalCount is not set.
        if (statementsList.Any())
        {
            var filtered = await ApplyFilter(statementsList, queryRequest);
            // NoCount skips the count query, and CountOnly returns before any items are fetched.
            if (!queryRequest.NoCount)
                result.TotalCount = await filtered.CountAsync();

            if (queryRequest.CountOnly)
                return result;

            // ApplySort starts a fresh ordering, which replaces the issue-date order that
            // ApplyFilter set.
            result.Items = await ApplySort(filtered, queryRequest)
                .Skip(result.Skip())
                .Take(result.Take()).ToListAsync();
        }
        return result;
    }


    public Task<QueryResult<StatementItemDto>> ListAsync()
    {
        return ListAsync(null!);
    }


    //Step to apply filtering
    //Inside apply Filter will apply sorting.
    private static async Task<IQueryable<StatementItemDto>> ApplyFilter(IQueryable<StatementItemDto> statementsList, StatementQueryDto query)
    {
        await Task.Delay(0);


        // The search text matches any substring of either the account number or the statement
        // number.
        if (!string.IsNullOrEmpty(query.Search))
            statementsList = statementsList.Where(a => (a.AccountNumber.Contains(query.Search) || a.StatementNumber.Contains(query.Search)));


        // The range applies only when both bounds parse, and both bounds are inclusive. A bound
        // given without a time parses to midnight, so due dates later on the end day are left out.
        if (!string.IsNullOrEmpty(query.DueDateFromDate) &&
            !string.IsNullOrEmpty(query.DueDateFromDate) &&
            DateTime.TryParse(query.DueDateFromDate, out var fromDate) &&
            DateTime.TryParse(query.DueDateToDate, out var toDate))
        {
            statementsList = statementsList.Where(a => (a.DueDate >= fromDate && a.DueDate <= toDate));

            Console.WriteLine($"DueDate FromDate: {fromDate:yyyy-MM-dd}");
            Console.WriteLine($"DueDate ToDate: {toDate:yyyy-MM-dd}");
        }

        // Issue dates follow the same rules: both bounds must parse, both are inclusive, and a
        // bound without a time means midnight.
        if (!string.IsNullOrEmpty(query.IssueDateFromDate) &&
            !string.IsNullOrEmpty(query.IssueDateToDate) &&
            DateTime.TryParse(query.IssueDateFromDate, out var issueDatefromDate) &&
            DateTime.TryParse(query.IssueDateToDate, out var issueDateToDate))
        {
            statementsList = statementsList.Where(a => (a.IssueDate >= issueDatefromDate && a.IssueDate <= issueDateToDate));

            Console.WriteLine($"IssueDate FromDate: {issueDatefromDate:yyyy-MM-dd}");
            Console.WriteLine($"IssueDate ToDate: {issueDateToDate:yyyy-MM-dd}");
        }

        if (query.Amount.HasValue)
        {
            // Only statements whose total exactly equals the amount are kept.
            statementsList = statementsList.Where(a => a.TotalAmount == query.Amount);
        }


        return statementsList.OrderByDescending(x => x.IssueDate);
    }

    /// <summary>
    /// The OrderBy string is parsed by System.Linq.Dynamic.Core, for example "TotalAmount desc".
    /// Without one, the newest issue date comes first.
    /// </summary>
    private static IQueryable<StatementItemDto> ApplySort(IQueryable<StatementItemDto> source, StatementQueryDto query)
    {
        if (!string.IsNullOrWhiteSpace(query.OrderBy))
            return source.OrderBy(query.OrderBy);

        return source.OrderByDescending(a => a.IssueDate);
    }

    private IQueryable<StatementDataDto> GetStatements()
    {
        // This limits statements to the current organisation, and it is read without tracking.
        var data = _internalContext.CoreRepo.Statements.Items.AsNoTracking().Where(s => s.OrgId == _internalContext.EntityOrg.OrgId);

        // Invoice rows are flattened per statement item and grouped by statement. Outstanding sums
        // every unallocated amount, while OverDue sums only those whose due date is before now.
        // For example, 100 past due plus 50 not yet due gives Outstanding 150 and OverDue 100.
        var statementInvoiceDetais = data.Select(s => s.StatementItems.Select(st => new { s.StatementId, st.Invoice.DueDate, st.Invoice.UnAllocatedAmount })).SelectMany(x => x).GroupBy(x => x.StatementId).Select(x => new { OutstandingAmount = x.Sum(x => x.UnAllocatedAmount), OverDue = x.Sum(x => x.DueDate < DateTime.Now ? x.UnAllocatedAmount : 0), StatementId = x.Key }).AsQueryable();

        // Files keeps only the links whose StatementId is this statement.
        var statements = data.Include(n => n.Account).ThenInclude(g => g.FileLinks).Include(n => n.Account).ThenInclude(g => g.FileLinks).ThenInclude(u => u.File)
        .Select(x => new
        {
            x.StatementId,
            x.Account.AccountNumber,
            x.IssueDate,
            x.StatementNumber,
            x.StatementStatus,
            x.Org.OrgCode,
            x.DueDate,
            x.TotalAmount,
            Files = x.FileLinks.Where(i => i.StatementId == (int?)x.StatementId).Select(j => new PortalFileLinkItemDto
            {
                FileName = j.File.FileName,
                DownloadToken = j.File.DownloadToken,
                Type = j.FileType
            }).ToList(),
        }).AsQueryable();

        // This is an inner join, so a statement with no items has no group and does not appear.
        var statementSummary = statementInvoiceDetais.Join(statements, f => f.StatementId, sts => sts.StatementId, (f, sts) => new StatementDataDto
        {
            AccountNumber = sts.AccountNumber,
            Outstanding = f.OutstandingAmount,
            OverDue = f.OverDue,
            IssueDate = sts.IssueDate,
            StatementNumber = sts.StatementNumber,
            StatementStatus = sts.StatementStatus,
            OrgCode = sts.OrgCode,
            DueDate = sts.DueDate,
            TotalAmount = sts.TotalAmount,
            Files = sts.Files

        });
        return statementSummary;
    }


    #endregion
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(StatementQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(StatementQueryDto query, string? format) => throw new NotImplementedException();
}
