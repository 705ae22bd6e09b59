/*
 * Loads one statement by its number, adds outstanding and overdue totals taken from the invoices
 * of its items, and returns it only to users allowed to see its account. The constructor only
 * composes a deferred query, and the database is not queried until DataAsync runs it. DataAsync
 * reads the first row and then checks the user's admin or owner flag or their assigned accounts
 * before returning it.
 */
using System.Linq.Expressions;
using Common.Exceptions;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.OrgServices.Base;

namespace BraroLio.Portal.Service.OrgServices;

public class StatementServiceInstance : AccountCustomerBaseService, IStatementInstance
{
    /// <summary>
    /// Composed once in the constructor and executed again on each DataAsync call.
    /// </summary>
    private readonly IQueryable<StatementDataDto> _statement;

    public StatementServiceInstance(string statementNumber, InternalContext internalContext) : base(internalContext)
    {
        _statement = GetStatement(statementNumber);
    }

    public IInvoice Invoices => throw new NotImplementedException();

    public IAttachment Attachments => throw new NotImplementedException();

    public async Task<StatementDataDto> DataAsync()
    {
        // Yields null when the join has no row, including when the statement has no items, because
        // the totals come from grouping its items.
        var statementData = await _statement.FirstOrDefaultAsync();

        if (statementData is not null)
        {
            // Flattens the account lists assigned to the user into one set of account numbers.
            var accountsId = GetListAccountAssignToUserAsync().Result
                .Select(x => x.Value)
                .SelectMany(z => z)
                .ToHashSet();

            // Admins and owners pass regardless of account; other users pass only if the
            // statement's account number is among their assigned accounts.
            if (_internalContext.UserItemDto.IsAdmin || _internalContext.UserItemDto.IsOwner || accountsId.Any(x => x.Equals(statementData.AccountNumber)))
                return statementData;
            throw new AlsalioAccessDeniedException();
        }
        throw new AlsalioArgumentException("Statement Not Found");
    }

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }

    public Task<Stream> DownloadAsync()
    {
        throw new NotImplementedException();
    }

    public Task<StatementDataDto> UpdateAsync(StatementUpdateDto item)
    {
        throw new NotImplementedException();
    }

    private IQueryable<StatementDataDto> GetStatement(string statementNumber)
    {
        // Totals per statement, with overdue judged against the server's local time: items with
        // unallocated 100 due yesterday and 50 due next week give Outstanding 150 and OverDue 100.
        var stateData = _internalContext.CoreRepo.Statements.Items
            .AsNoTracking()
            .Where(s => s.OrgId == _internalContext.EntityOrg.OrgId && s.StatementNumber == statementNumber)
            .SelectMany(s => s.StatementItems.Select(st => new
            {
                s.StatementId,
                st.Invoice.DueDate,
                st.Invoice.UnAllocatedAmount
            }))
            .GroupBy(x => x.StatementId)
            .Select(g => new
            {
                StatementId = g.Key,
                OutstandingAmount = g.Sum(x => x.UnAllocatedAmount),
                OverDue = g.Sum(x => x.DueDate < DateTime.Now ? x.UnAllocatedAmount : 0)
            });

        // Header fields plus file links, keeping only links whose StatementId matches this
        // statement.
        var statements = _internalContext.CoreRepo.Statements.Items
            .Include(n => n.Account).ThenInclude(n => n.FileLinks).ThenInclude(u => u.File)
            .Where(x => x.StatementNumber == statementNumber)
            .Select(x => new
            {
                x.StatementId,
                AccountNumber = x.Account.AccountNumber,
                x.IssueDate,
                x.StatementNumber,
                x.StatementStatus,
                OrgCode = x.Org.OrgCode,
                x.DueDate,
                x.TotalAmount,
                Files = x.FileLinks.Where(i => i.StatementId == x.StatementId).Select(j => new PortalFileLinkItemDto
                {
                    FileName = j.File.FileName,
                    DownloadToken = j.File.DownloadToken,
                    Type = j.FileType
                }).ToList()
            });

        // Inner join on StatementId pairs each statement's totals with its header fields.
        return stateData
               .Join(statements,
                    f => f.StatementId,
                    sts => sts.StatementId,
                    (f, sts) => new StatementDataDto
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
    }
}
