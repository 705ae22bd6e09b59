/*
 * Extension methods that translate between the account and finance shapes the server exchanges and
 * the view models the client's pages bind to, in both directions. Grid filter items plus the
 * MudBlazor table state become an AccountQueryDto carrying paging, an ORDER BY style sort string
 * and optional filter values. Server DTOs for account lists, details, tree nodes, transactions,
 * payments and statements are copied field by field into view models. An edited account detail
 * view model is reduced to an AccountUpdateDto, whose billing address goes through
 * ToAddressUpdateDto. getDescriptionForTransactions builds the display text that
 * ToTransactionViewModel uses.
 */
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Extensions
{
    public static class ClientAccountDtoExtension
    {
        /// <summary>
        /// convert <see cref="List{AlsalioGridPageFilterItemViewModel}"/> to <see cref="AccountQueryDto"/>
        /// </summary>
        /// <param name="filterItems"></param>
        /// <returns></returns>
        public static  AccountQueryDto ToAccountQueryDto(this List<AlsalioGridPageFilterItemViewModel>? filterItems, TableState? state = null)
        {
            // Initialize accountQueryDto
            AccountQueryDto accountQueryDto;

            // Configure paging and sorting based on state - pageNum is 1-based
            if (state != null)
            {
                // MudBlazor's Page is zero-based, so Page 2 becomes PageNum 3. The sort string is
                // the label plus a direction: label "AccountName" with Descending gives
                // "AccountName DESC", any other direction, including none, gives "AccountName
                // ASC", and a blank or whitespace label gives an empty OrderBy.
                accountQueryDto = new AccountQueryDto
                {
                    PageNum = state.Page + 1,
                    PageSize = state.PageSize,
                    OrderBy = string.IsNullOrWhiteSpace(state.SortLabel) ? string.Empty : state.SortDirection == SortDirection.Descending ? $"{state.SortLabel} DESC" : $"{state.SortLabel} ASC"
                };
            }
            else
            {
                // Without a table state the query asks for page 1 with a fixed page size of 999999
                // and no ordering.
                accountQueryDto = new AccountQueryDto
                {
                    PageNum = 1,
                    PageSize = 999999,
                    OrderBy = string.Empty
                };
            }

            // Apply filters if available
            if (filterItems == null || filterItems.Count == 0)
            {
                // With no filters, the paging and sort built above are still returned, and Search,
                // AccountStatus, Suburb and Balance stay at their defaults.
                return accountQueryDto;
            }

            // Search
            var s = filterItems.FirstOrDefault(f => f.Type == "search");
            // Each filter kind is found by an exact, case-sensitive match on Type, and only the
            // first item of that kind is used, so a second "search" item is ignored.
            if (s != null)
            {
                accountQueryDto.Search = s.ToSingleLine();
            }

            // Status
            var status = filterItems.FirstOrDefault(f => f.Type == "AccountStatus");
            if (status != null)
            {
                accountQueryDto.AccountStatus = status.ToSingleLine();
            }

            // Suburb
            var suburb = filterItems.FirstOrDefault(f => f.Type == "Suburb");
            if (suburb != null)
            {
                accountQueryDto.Suburb = suburb.ToSingleLine();
            }

            // Balance
            var balance = filterItems.FirstOrDefault(f => f.Type == "Balance");
            // Balance is set only when the filter's single-line text parses as an AccountBalance,
            // by case-sensitive name or by number. Unparseable text, such as a misspelt name,
            // leaves Balance unset instead of failing the query.
            if (balance != null && Enum.TryParse(balance.ToSingleLine(), out AccountBalance b))
            {
                accountQueryDto.Balance = b;
            }

            return accountQueryDto;
        }

        /// <summary>
        /// convert <see cref="AccountItemDto"/> to <see cref="AccountViewModel"/>
        /// </summary>
        /// <returns></returns>
        public static AccountViewModel ToAccountViewModel(this AccountItemDto accountItemDto)
        {
            // Builds one row of the account list as a straight field-by-field copy, with no value
            // transformed.
            return new AccountViewModel
            {
                AccountNumber = accountItemDto.AccountNumber,
                AccountName = accountItemDto.AccountName,
                AccountStatus = accountItemDto.AccountStatus,
                SiteCode = accountItemDto.SiteCode,
                PhysicalAddress = accountItemDto.PhysicalAddress,
                AccountBalance = accountItemDto.AccountBalance,
                Labels = accountItemDto.Labels,
                ActualStartDate = accountItemDto.ActualStartDate,
                ActualEndDate = accountItemDto.ActualEndDate
            };
        }
        /// <summary>
        /// Convert <see cref="AccountDataDto"/> to <see cref="AccountDetailViewModel"/>
        /// </summary>
        /// <returns></returns>
        public static AccountDetailViewModel ToAccountDetailViewModel(this AccountDataDto accountDataDto)
        {
            // The contact editor starts from the primary contact that the contact card shows.
            var primaryContact = accountDataDto.Contacts?.FirstOrDefault(x => x.ContactType == ContactType.PrimaryContact);
            // NickName comes from SiteNickName and SupplyAddress from SiteSingleLineAddress. When
            // Contacts is null or has no PrimaryContact entry, PhoneNumber, Mobile and
            // PrimaryContactEmail are left null. AccessDetails, Hazards and BillingAddressDetail
            // are not set by this mapping.
            return new AccountDetailViewModel
            {
                AccountId = accountDataDto.AccountId,
                AccountName = accountDataDto.AccountName,
                NickName = accountDataDto.SiteNickName,
                AccountNumber = accountDataDto.AccountNumber,
                AccountStatus = accountDataDto.AccountStatus,
                ParentAccountId = accountDataDto.ParentAccountId,
                ParentAccountNumber = accountDataDto.ParentAccountNumber,
                SiteCode = accountDataDto.SiteCode,
                BillingAddressee = accountDataDto.BillingAddressee,
                BusinessName = accountDataDto.BusinessName,
                AbnAcn = accountDataDto.AbnAcn,
                ActualStartDate = accountDataDto.ActualStartDate,
                ActualEndDate = accountDataDto.ActualEndDate,
                SingleLineBillingAddress = accountDataDto.BillingSingleLineAddress,
                AccountBalance = accountDataDto.AccountBalance,
                CustomerCode = accountDataDto.CustomerCode,
                Labels = accountDataDto.Labels,
                SupplyAddress = accountDataDto.SiteSingleLineAddress,
                Path = accountDataDto.Path,
                Contacts = accountDataDto.Contacts,
                PhoneNumber = primaryContact?.Landline,
                Mobile = primaryContact?.Mobile,
                PrimaryContactEmail = primaryContact?.Email,
            };
        }

        /// <summary>
        /// convert <see cref="AccountDetailViewModel"/> to <see cref="AccountUpdateDto"/>
        /// </summary>
        /// <returns></returns>
        public static AccountUpdateDto ToAccountUpdateDto(this AccountDetailViewModel accountDetailViewModel)
        {
            // Only a subset of the detail is sent: identity fields, nickname, access and hazard
            // text, the primary contact's phone, mobile and email, and the billing address. A null
            // BillingAddressDetail stays null; otherwise it is converted with ToAddressUpdateDto
            // from ClientAddressDtoExtension.
            return new AccountUpdateDto
            {
                AccountId = accountDetailViewModel.AccountId,
                AccountNumber = accountDetailViewModel.AccountNumber,
                SiteNickName = accountDetailViewModel.NickName,
                AccessDetails = accountDetailViewModel.AccessDetails,
                Hazard = accountDetailViewModel.Hazards,
                PhoneNumber = accountDetailViewModel.PhoneNumber,
                Mobile = accountDetailViewModel.Mobile,
                PrimaryContactEmail = accountDetailViewModel.PrimaryContactEmail,
                BillingAddressDetail = accountDetailViewModel.BillingAddressDetail?.ToAddressUpdateDto()
            };
        }

        /// <summary>
        /// convert <see cref="AccountNodeDto"/> to <see cref="AccountNodeViewModel"/>
        /// </summary>
        /// <returns></returns>
        public static AccountNodeViewModel ToAccountNodeViewModel(this AccountNodeDto accountNodeDto)
        {
            // Copies only the fields a tree node carries, with IsHasChild passed through as-is.
            return new AccountNodeViewModel
            {
                AccountNumber = accountNodeDto.AccountNumber,
                AccountId = accountNodeDto.AccountId,
                PhysicalAddress = accountNodeDto.PhysicalAddress,
                IsHasChild = accountNodeDto.IsHasChild,
                SiteCode = accountNodeDto.SiteCode,
            };
        }

        /// <summary>
        /// convert <see cref="TransactionItemDto"/> to <see cref="TransactionViewModel"/>
        /// </summary>
        /// <param name="transactionItemDto"></param>
        /// <returns></returns>
        public static Controls.ViewModels.Finance.TransactionViewModel ToTransactionViewModel(this TransactionItemDto transactionItemDto)
        {
            // A transaction whose DueDate is null (e.g. a statement with no due date) keeps a null
            // due date.
            return new Controls.ViewModels.Finance.TransactionViewModel
            {
                Date = transactionItemDto.Date,
                Type = transactionItemDto.Type,
                TransactionRef = transactionItemDto.TransactionRef,
                Description = getDescriptionForTransactions(transactionItemDto),
                Amount = transactionItemDto.Amount,
                Outstanding = transactionItemDto.Outstanding,
                Id = transactionItemDto.Id.ToString(),
                DueDate = transactionItemDto.DueDate,
                Status = transactionItemDto.Status
            };
        }

        /// <summary>
        /// convert <see cref="PaymentItemDto"/> to <see cref="PaymentViewModel"/>
        /// </summary>
        /// <param name="paymentItemDto"></param>
        /// <returns></returns>
        public static Controls.ViewModels.Finance.PaymentViewModel ToPaymentViewModel(this PaymentItemDto paymentItemDto)
        {
            // Description gets a "Payment " prefix unless it already contains "payment" in any
            // letter case. For example, "Direct debit" becomes "Payment Direct debit", while "Card
            // payment" is kept unchanged. Date is taken from TransactionDate.
            return new Controls.ViewModels.Finance.PaymentViewModel
            {
                PaymentName = paymentItemDto.PaymentName,
                Date = paymentItemDto.TransactionDate,
                AccountNumber = paymentItemDto.AccountNumber,
                Amount = paymentItemDto.Amount,
                Description = paymentItemDto.Description.Contains("payment",StringComparison.OrdinalIgnoreCase)? paymentItemDto.Description : "Payment "+paymentItemDto.Description,
                OutstandingAmount = paymentItemDto.OutstandingAmount,
                Status = paymentItemDto.Status
            };
        }
        /// <summary>
        /// convert <see cref="StatementItemDto"/> to <see cref="StatementViewModel"/>
        /// </summary>
        /// <param name="statementItemDto"></param>
        /// <returns></returns>
        public static Controls.ViewModels.Finance.StatementViewModel ToStatementViewModel(this StatementItemDto statementItemDto)
        {
            // IssueDate becomes Date, OverDue becomes Overdue and Status becomes Statuses; every
            // other field keeps its name.
            return new Controls.ViewModels.Finance.StatementViewModel
            {
                Date = statementItemDto.IssueDate,
                StatementNumber = statementItemDto.StatementNumber,
                AccountNumber = statementItemDto.AccountNumber,
                DueDate = statementItemDto.DueDate,
                Outstanding = statementItemDto.Outstanding,
                Overdue = statementItemDto.OverDue,
                TotalAmount = statementItemDto.TotalAmount,
                Statuses = statementItemDto.Status
            };
        }

        
        /// <summary>
        /// Builds the Description shown for a transaction; ToTransactionViewModel calls it for each
        /// item it maps.
        /// </summary>
        public static string getDescriptionForTransactions(TransactionItemDto trans)
        {
            // Invoices and statements are labelled by type and reference, so an Invoice with
            // reference "1001" gives "Invoice 1001". Credits follow the same "Payment " prefix
            // rule as ToPaymentViewModel, and any other type shows its Description unchanged.
            return trans.Type switch
            {
                AccountFinanceType.Invoice => $"Invoice {trans.TransactionRef}",
                AccountFinanceType.Statement => $"Statement {trans.TransactionRef}",
                AccountFinanceType.Credit => trans.Description.Contains("payment", StringComparison.OrdinalIgnoreCase) ? trans.Description : $"Payment {trans.Description}",
                _ => trans.Description // Default
            };
        } 
    }
}
