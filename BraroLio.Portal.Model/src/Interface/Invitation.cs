/*
 * Validates invitation input and declares the invitation query type with its validators.
 * InvitationCreateValidator always checks the email list. It requires groups unless the role is
 * SuperAdmin, customers only for the Customer role, and accounts only for Customer once at least
 * one customer is chosen. Each list it checks must be non-empty, hold no exact duplicates and hold
 * no blank entries. ValidateValue lets a form check one property at a time. The query and download
 * validators add no rules beyond their base classes.
 */
using FluentValidation;
using FluentValidation.Validators;
using BraroLio.Common.Enums;
using BraroLio.Common.Extensions;

namespace BraroLio.Portal.Model.Interface;

public class InvitationCreateValidator : AbstractValidator<InvitationCreateDto>
{
    public InvitationCreateValidator()
    {
        RuleFor(x => x.EmailAddressList).NotEmpty().WithMessage("Email selection is mandatory").Must(IsValidEmailAddressList).WithMessage("One or more email addresses are invalid");
        // When applies to the whole chain, so for a SuperAdmin neither NotEmpty nor the list check
        // runs on Groups.
        RuleFor(x => x.Groups).NotEmpty().WithMessage("Group selection is mandatory").Must(IsValidGroupList).WithMessage("One or more group are invalid").When(x => x.Role != UserRole.SuperAdmin);
        RuleFor(x => x.Customers).NotEmpty().WithMessage("Customer selection is mandatory").Must(IsValidCustomerList).WithMessage("One or more customer are invalid").When(x => x.Role == UserRole.Customer);
        // Accounts are checked only once a customer is chosen, so a Customer invite with no
        // customers reports just the customer error.
        RuleFor(x => x.Accounts).NotEmpty().WithMessage("Account selection is mandatory").Must(IsValidAccountList).WithMessage("One or more accounts are invalid").When(x => x.Role == UserRole.Customer && x.Customers.Count > 0);
    }
    /// <summary>
    /// Returns true for null or empty input so that NotEmpty alone reports a missing list.
    /// Otherwise it fails on any repeat, e.g. A1, A1 gives 2 items against 1 distinct, or on any
    /// null or empty entry.
    /// </summary>
    private static bool IsValidAccountList(List<string> accounts)
    {
        if (accounts == null || accounts.Count <= 0)
        {
            return true;
        }
        if (accounts.Count == accounts.Distinct().Count())
        {
            return accounts.All(accountNumber => !String.IsNullOrEmpty(accountNumber));
        }

        return false;
    }
    /// <summary>
    /// Same rule as IsValidAccountList: an empty list passes here, and duplicates or blank entries
    /// fail.
    /// </summary>
    private static bool IsValidGroupList(List<string> groups)
    {
        if (groups == null || groups.Count <= 0)
        {
            return true;
        }

        if (groups.Count == groups.Distinct().Count())
        {
            return groups.All(group => !String.IsNullOrEmpty(group));
        }

        return false;
    }
    private static bool IsValidCustomerList(List<string> customers)
    {
        if (customers == null || customers.Count <= 0)
        {
            return true;
        }


        if (customers.Count == customers.Distinct().Count())
        { 
            return customers.All(acc => !String.IsNullOrEmpty(acc));
        }

        return false;
    }
    /// <summary>
    /// Unlike the other list checks, an empty list fails here as well as through NotEmpty.
    /// </summary>
    private static bool IsValidEmailAddressList(List<string> emails)
    {
        if (emails.Count == 0)
        {
            return false;
        }

        if (emails.Count == emails.Distinct().ToList().Count)
        {
            return emails.All(item => item.IsValidEmailAddress(exceptionOnNull: false));

        }
        return false;
    }
    /// <summary>
    /// Builds a delegate that takes the whole model and one property name. It casts the model to
    /// InvitationCreateDto, so any other type throws InvalidCastException. It then runs only that
    /// property's rules via IncludeProperties and returns an empty array when valid, or the error
    /// messages otherwise.
    /// </summary>
    public Func<object, string, Task<IEnumerable<string>>> ValidateValue
    {
        get
        {
            return async (model, propertyName) =>
                   {
                       Console.WriteLine($"ValidateValue: {propertyName} value:{model}");
                       var result = await ValidateAsync(ValidationContext<InvitationCreateDto>.CreateWithOptions((InvitationCreateDto)model, x => x.IncludeProperties(propertyName)));
                       if (result.IsValid)
                           return Array.Empty<string>();
                       return result.Errors.Select(e => e.ErrorMessage);
                   };
        }
    }
}

public class InvitationQueryDto : QueryRequest
{

}
public class InvitationQueryRequestValidator : QueryRequestValidator<InvitationQueryDto>
{
    public InvitationQueryRequestValidator()
    {
    }
}


public class InvitationDownLoadQueryValidator : DownloadQueryRequestValidator<InvitationQueryDto>
{
    public InvitationDownLoadQueryValidator()
    {

    }
}
