/*
 * Lists the current organisation's payments, leaving out those with Removed status, with optional
 * search, amount and date filters, sorting and paging. A non-admin, non-owner user sees only
 * payments on accounts assigned to them. The constructor builds the base query once, and ListAsync
 * projects it to PaymentItemDto, filters, counts and pages it. The string indexer hands off to
 * PaymentServiceInstance, and the remaining create, download, transaction and id members throw
 * NotImplementedException.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using System.Linq.Dynamic.Core;
using BraroLio.Common.Exceptions;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.ExtensionMethods;
using BraroLio.Portal.Service.OrgServices.Base;

namespace BraroLio.Portal.Service
{
    public class PaymentService : AccountCustomerBaseService, IPayment
    {
        /// <summary>
        /// Untracked base query built once in the constructor; for restricted users it is narrowed
        /// again below.
        /// </summary>
        private IQueryable<Payment> _paymentQuery;

        public PaymentService(InternalContext internalContext) : base(internalContext)
        {

            _paymentQuery = _internalContext.CoreRepo.Payments.Items
                .AsNoTracking()
                .Include(x => x.Account)
                .Where(x => x.OrgId == _internalContext.EntityOrg.OrgId && x.PaymentStatus != FinancialStatuses.Removed)
                .AsQueryable();


            if (!internalContext.UserItemDto.IsAdmin && !internalContext.UserItemDto.IsOwner)

            {
                // The assigned-account lookup is waited on synchronously through Result during
                // construction. Its value collections are flattened into one set, so {A1,A2} and
                // {A2,A3} give {A1,A2,A3}. An empty set leaves the user with no payments.
                var accountNumbers = GetListAccountAssignToUserAsync().Result.Select(x => x.Value).SelectMany(z => z)
                    .ToHashSet();
                _paymentQuery = _paymentQuery.Where(x => accountNumbers.Contains(x.Account.AccountNumber));
            }
        }

        public ITransaction Transactions => throw new NotImplementedException();

        /// <summary>
        /// Each access creates a new instance from the name and the shared context, without the
        /// user's account limit applied here.
        /// </summary>
        public IPaymentInstance this[string paymentName] => new PaymentServiceInstance(paymentName, _internalContext);

        public IPaymentInstance this[int id] => throw new NotImplementedException();

        public Task<PaymentDataDto> CreateAsync(PaymentUpdateDto item)
        {
            throw new NotImplementedException();
        }

        public MetaData Info()
        {
            return new MetaData
            {
                EntityName = "Payment",
                FileFormats = []
            };
        }

        public async Task<QueryResult<PaymentItemDto>> ListAsync(PaymentQueryDto? queryRequest)
        {
            // A null request falls back to a default PaymentQueryDto, which is how the
            // parameterless overload works.
            queryRequest ??= new PaymentQueryDto();
            var queryResult = new QueryResult<PaymentItemDto>()
            {
                PageSize = queryRequest.PageSize,
                PageNum = queryRequest.PageNum
            };
            var payments = _paymentQuery.Select(a => new PaymentItemDto
            {
                TransactionDate = a.TransactionDateUtc,
                Description = a.PaymentDescription,
                Amount = a.Amount,
                OutstandingAmount = a.UnAllocatedPaymentAmount,
                AccountNumber = a.Account.AccountNumber,
                OrgCode = a.Org.OrgCode,
                PaymentRef = a.PaymentRef,
                PaymentName = a.PaymentName,
                Status = a.PaymentStatus
            }).AsQueryable();
            // Any sends its own query, and when no payments exist the result returns without
            // setting TotalCount or Items.
            if (!payments.Any()) return queryResult;

            var filtered = await ApplyFilter(payments, queryRequest);
            // NoCount skips the count query, and CountOnly returns right after counting without
            // loading items.
            if (!queryRequest.NoCount) queryResult.TotalCount = await filtered.CountAsync();
            if (queryRequest.CountOnly)
            {
                return queryResult;
            }

            // Skip and Take come from the result's paging values, so filtering and sorting are
            // done before the page is cut.
            queryResult.Items = await ApplySort(filtered, queryRequest).Skip(queryResult.Skip()).Take(queryResult.Take()).ToListAsync();
            return queryResult;
        }

        public async Task<QueryResult<PaymentItemDto>> ListAsync()
        {
            return await ListAsync(null);
        }

        private static async Task<IQueryable<PaymentItemDto>> ApplyFilter(IQueryable<PaymentItemDto> paymentsList, PaymentQueryDto query)
        {
            await Task.Delay(0);
            {
                if (!string.IsNullOrEmpty(query.Search))
                {
                    // Substring match on either account number or description.
                    paymentsList = paymentsList.Where(a => a.AccountNumber.Contains(query.Search) || a.Description.Contains(query.Search));
                }
                // Zero means no amount filter, so an exact search for zero-amount payments is not
                // possible.
                if (query.Amount != decimal.Zero)
                    paymentsList = paymentsList.Where(a => a.Amount == query.Amount);
                // Date Range filter
                if (!string.IsNullOrEmpty(query.FromDate) && !string.IsNullOrEmpty(query.ToDate) && DateTime.TryParse(query.FromDate, out var fromDate) && DateTime.TryParse(query.ToDate, out var toDate))
                {
                    // Runs only when both bounds are present and parse; otherwise no date filter
                    // is applied at all. Both ends are inclusive, but a ToDate given as a bare
                    // date parses to midnight, so later payments on that day fall outside.
                    paymentsList = paymentsList.Where(a => a.TransactionDate >= fromDate && a.TransactionDate <= toDate);
                }
            }
            return paymentsList;
        }
        private static IQueryable<PaymentItemDto> ApplySort(IQueryable<PaymentItemDto> source, PaymentQueryDto query)
        {
            IQueryable<PaymentItemDto> result;
            // With no OrderBy, the newest transactions come first.
            if (string.IsNullOrWhiteSpace(query.OrderBy))
            {
                result = source.OrderByDescending(a => a.TransactionDate);
            }
            else
            {
                // System.Linq.Dynamic.Core parses the string (for example "Amount desc") against
                // PaymentItemDto properties, and an unknown property name throws.
                result = source.OrderBy(query.OrderBy);
            }
            return result;
        }
        /// <summary>
        /// All three download overloads throw NotImplementedException.
        /// </summary>
        public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(PaymentQueryDto query) => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(PaymentQueryDto query, string? format) => throw new NotImplementedException();
    }
}
