/*
 * Moves user-to-account links out of the entity model. Select builds a query-side projection and
 * the explicit operator converts one loaded entity, and both flatten the account and customer
 * names. The other types hold the query filter and the account-number update body, each with its
 * validator.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface
{
    public class UserAccountItemDto
    {
        public int UserAccountId { get; set; }
        public int UserId { get; set; }
        public int AccountId { get; set; }
        public string? AccountName { get; set; }
        public string? AccountNumber { get; set; }
        public string? CustomerName { get; set; }
        public string? CustomerCode { get; set; }

        /// <summary>
        /// The lambda is built as an expression tree and run by the query provider, so the path
        /// through Account is translated into the query and not dereferenced in memory. A missing
        /// Customer gives empty strings, not null.
        /// </summary>
        public static IQueryable<UserAccountItemDto> Select(IQueryable<Model.Entities.UserAccount> source)
        {
            return source.Select(v => new UserAccountItemDto()
            {
                UserAccountId = v.UserrAccountId,
                UserId = v.UserId,
                AccountId = v.AccountId,
                AccountName = v.Account.AccountName,
                AccountNumber = v.Account.AccountNumber,
                CustomerName = v.Account.Customer != null ? v.Account.Customer.CustomerName : string.Empty,
                CustomerCode = v.Account.Customer != null ? v.Account.Customer.CustomerCode : string.Empty,
              
            }); 
        }
    }

    public class UserAccountQueryDto : QueryRequest
    {
        public int? UserId { get; set; }
    }

    public class UserAccountUpdateDto
    {
        public string AccountNumber { get; set; } = string.Empty;
    }

    public class UserAccountUpdateDtoValidator : AbstractValidator<UserAccountUpdateDto>
    {
        public UserAccountUpdateDtoValidator()
        {
            // NotEmpty also rejects a string that holds only whitespace.
            RuleFor(x => x.AccountNumber).NotEmpty().WithMessage("Account number required");
        }
    }

    /// <summary>
    /// Adds no rules of its own; all checks come from QueryRequestValidator.
    /// </summary>
    public class UserAccountQueryRequestValidator : QueryRequestValidator<UserAccountQueryDto>
    {
        public UserAccountQueryRequestValidator()
        {
        }
    }

    public class UserAccountDataDto
    {
        public int UserId { get; set; }
        public int AccountId { get; set; }
        public string? AccountName { get; set; }
        public string? AccountNumber { get; set; }

        public string? CustomerName { get; set; }
        public string? CustomerCode { get; set; }


        /// <summary>
        /// Unlike Select, this runs in memory and accepts a null Account: with no Account,
        /// AccountName and AccountNumber become null while CustomerName and CustomerCode become
        /// empty strings.
        /// </summary>
        public static explicit operator UserAccountDataDto(Model.Entities.UserAccount v)
        {
            return new UserAccountDataDto()
            {
                AccountId = v.AccountId,
                UserId = v.UserId,
                AccountName = v.Account?.AccountName,
                AccountNumber = v.Account?.AccountNumber,
                CustomerName = v.Account?.Customer != null ? v.Account?.Customer.CustomerName : string.Empty,
                CustomerCode = v.Account?.Customer != null ? v.Account?.Customer.CustomerCode : string.Empty
                
            };
        }
    }
}
