/*
 * Serves an organisation's invoices as paged, filterable lists. The constructor builds one
 * read-only query limited to the current organisation, with each invoice's account loaded. Unless
 * the user is an admin or owner, it also narrows that query to invoices on accounts assigned to
 * the user. ListAsync builds on this query: it maps rows to item DTOs, sorts them newest issue
 * date first, applies the request's filters, and then counts and pages the result. The selector
 * class at the end gives out label services by type, and each one shares the same context.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.OrgServices.Base;

namespace BraroLio.Portal.Service.OrgServices
{

    public class InvoiceService : AccountCustomerBaseService, IInvoice
    {
        /// <summary>
        /// Built once in the constructor and shared by every ListAsync call. Because it already
        /// carries the organisation and account-assignment limits, no list call can get past them.
        /// </summary>
        private readonly IQueryable<Invoice> _invoiceQuery;

        /// <summary>
        /// Each access creates a new per-invoice service for that name, and it shares this
        /// service's context.
        /// </summary>
        public IInvoiceInstance this[string name] => new InvoiceInstanceService(name, _internalContext);
        public IInvoiceInstance this[int id] => throw new NotImplementedException();
        public InvoiceService(InternalContext internalContext) : base(internalContext)
        {
            _invoiceQuery = _internalContext.CoreRepo.Invoices.Items.AsNoTracking()
                .Include(x => x.Account)
                .Where(x => x.OrgId == _internalContext.EntityOrg.OrgId)
                .AsQueryable();
            _invoiceQuery.ToList();
            // Admins and owners keep the whole organisation's invoices. Other users only see
            // invoices whose account number is assigned to them.
            if (!internalContext.UserItemDto.IsAdmin && !internalContext.UserItemDto.IsOwner)
            {
                // Each assignment entry holds a collection of account numbers, and these are
                // flattened into one set. For example, entries holding {A1,A2} and {A2,A3} give
                // {A1,A2,A3}.
                var accountNumbers = GetListAccountAssignToUserAsync().Result.Select(x => x.Value).SelectMany(z => z).ToHashSet();
                _invoiceQuery = _invoiceQuery.Where(x=> accountNumbers.Contains(x.Account.AccountNumber));
            }
           

        }

        public Task<InvoiceDataDto> CreateAsync(InvoiceUpdateDto item)
        {
            throw new NotImplementedException();
        }

        public async Task<QueryResult<InvoiceItemDto>> ListAsync(InvoiceQueryDto queryRequest)
        {
            // A null request is treated as a request with default paging and no filters.
            queryRequest ??= new InvoiceQueryDto();
            // The page size and number are copied first, so the response repeats them even when it
            // returns early.
            var response = new QueryResult<InvoiceItemDto>()
            {
                PageSize = queryRequest.PageSize,
                PageNum = queryRequest.PageNum,
            };

            var entities = _invoiceQuery.Where(n => n.OrgId == _internalContext.EntityOrg.OrgId)
                .Select(n => new InvoiceItemDto
                {
                    InvoiceNumber = n.InvoiceNumber,
                    AccountId = n.AccountId,
                    AccountNumber = n.Account.AccountNumber,
                    DueDate = n.DueDate,
                    Outstanding = n.Outstanding,
                    SiteCode = n.SiteRef,
                    Total = n.Total,
                    IssueDate = n.IssueDate,
                    OverDue = n.Overdue,
                    PeriodFromDate = n.PeriodFromDate,
                    PeriodToDate = n.PeriodToDate,
                    Status = n.InvoiceStatus

                })
                .OrderByDescending(x=>x.IssueDate);
            // If no invoice is visible, the response is returned with TotalCount and Items as they
            // were first set, before any filter or count runs.
            if (!entities.Any()) return response;
            var res = await ApplyFilter(entities, queryRequest);
            // NoCount skips the count query. CountOnly returns before any items are loaded, so
            // setting both flags returns neither.
            if (!queryRequest.NoCount)
            {
                response.TotalCount = await res.CountAsync();
            }
            if (queryRequest.CountOnly)
            {
                return response;
            }

            // The response's Skip and Take work out the window from the page settings. Paging
            // comes after sorting and filtering, so pages stay stable.
            response.Items = await res.Skip(response.Skip()).Take(response.Take())
                .ToListAsync();

            return response;

            async Task<IQueryable<InvoiceItemDto>> ApplyFilter(IQueryable<InvoiceItemDto> source, InvoiceQueryDto query)
            {
                await Task.Delay(0);
                // The search text matches a substring of the account number, the invoice number,
                // or the site code, but the site code is only checked when it is not empty.
                if (!string.IsNullOrEmpty(query.Search))
                {
                    source = source.Where(a => a.AccountNumber.Contains(query.Search) ||
                    a.InvoiceNumber.Contains(query.Search) ||
                    !string.IsNullOrEmpty(a.SiteCode) && a.SiteCode.Contains(query.Search));
                }
                // Both bounds are inclusive. If either bound fails to parse, the due-date filter
                // is not applied at all.
                if (!string.IsNullOrEmpty(query.DueDateFromDate) && !string.IsNullOrEmpty(query.DueDateFromDate) && DateTime.TryParse(query.DueDateFromDate, out var fromDate) && DateTime.TryParse(query.DueDateToDate, out var toDate))
                {
                    
                    source = source.Where(a => a.DueDate >= fromDate && a.DueDate <= toDate);
                    
                    Console.WriteLine($"DueDate FromDate: {fromDate:yyyy-MM-dd}");
                    Console.WriteLine($"DueDate ToDate: {toDate:yyyy-MM-dd}");
                }

                // Both issue-date strings must be present and must parse. The range keeps both
                // ends inclusive.
                if (!string.IsNullOrEmpty(query.IssueDateFromDate) && !string.IsNullOrEmpty(query.IssueDateToDate) && DateTime.TryParse(query.IssueDateFromDate, out var issueDatefromDate) && DateTime.TryParse(query.IssueDateToDate, out var issueDateToDate))
                {

                    source = source.Where(a => a.IssueDate >= issueDatefromDate && a.IssueDate <= issueDateToDate);

                    Console.WriteLine($"IssueDate FromDate: {issueDatefromDate:yyyy-MM-dd}");
                    Console.WriteLine($"IssueDate ToDate: {issueDateToDate:yyyy-MM-dd}");
                }

                // The amount must equal the invoice total exactly.
                if (query.Amount.HasValue)
                {
                    source = source.Where(a => a.Total == query.Amount);
                }
                return source;
            }
        }
        public Task<QueryResult<InvoiceItemDto>> ListAsync()
        {
            return ListAsync(new InvoiceQueryDto());
        }

        /// <summary>
        /// Reports the entity name and the only file format this service lists, which is csv.
        /// </summary>
        public MetaData Info()
        {
            return new MetaData
            {
                EntityName = "Invoice",
                FileFormats = new[] { "csv" },

            };
        }

        public Task<List<InvoiceHistoryDto>> GetInvoiceHistoryAsync(DateOnly startDate, DateOnly endDate)
        {
            throw new NotImplementedException();
        }
        public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(InvoiceQueryDto query) => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(InvoiceQueryDto query, string? format) => throw new NotImplementedException();
    }

    public class LabelEntitySelector: ILabelEntitySelector
    {
        private readonly InternalContext _internalContext;

        public LabelEntitySelector(InternalContext internalContext)
        {
            _internalContext = internalContext;

        }
        /// <summary>
        /// A new label service is created for the given type on each access.
        /// </summary>
        public ILabel this[string type] => new LabelService(_internalContext, type);
    }
}
