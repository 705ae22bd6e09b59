/*
 * Turns a statement data record into display values through an explicit cast: TotalAmount fills
 * Amount, and the dates become text.
 */
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.ViewModel.Finance;

public class StatementDetailViewModel
{
    public string StatementNumber { get; set; } = string.Empty;
    public string AccountNumber { get; set; } = string.Empty;
    public string IssueDate { get; set; } = string.Empty;
    public decimal Amount { get; set; }
    public decimal Outstanding { get; set; }
    /// <summary>
    /// Nullable text: when the source has no due date, the ?. leaves null here rather than a
    /// formatted string.
    /// </summary>
    public string? DueDate { get; set; }
    public decimal Overdue { get; set; }

    public static explicit operator StatementDetailViewModel(StatementDataDto source) => new()
    {
        StatementNumber = source.StatementNumber,
        AccountNumber = source.AccountNumber,
        Amount = source.TotalAmount,
        IssueDate = source.IssueDate.ToAlsalioLocalDate(),
        DueDate = source.DueDate?.ToAlsalioLocalDate(),
        Outstanding = source.Outstanding,
        Overdue = source.OverDue
    };
}
