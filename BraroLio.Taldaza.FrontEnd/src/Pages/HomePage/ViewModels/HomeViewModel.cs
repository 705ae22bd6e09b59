/*
 * Turns one organisation's distributor summaries into display rows, each with formatted amounts,
 * an avatar letter and colour, and a link to that distributor's invoices page. The constructor
 * maps each summary through GetDistributorInfo, which builds the link with GetCaseHref. The nested
 * DistributorInfo then works out its text and colour from its own fields each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MudBlazor;
using BraroLio.Common.Extensions;
using BraroLio.Taldaza.SharedModel.Models;
using BraroLio.Portal.Controls.Helpers;

namespace BraroLio.Taldaza.FrontEnd.Pages.HomePage.ViewModels;
public class HomeViewModel
{
    public string OrgCode { get; init; }
    public List<DistributorInfo> DistributorDetails { get; set; } = [];

    public HomeViewModel()
    {
    }
    public static string GetCaseHref(string orgCode, string distributor) => $"/org/{orgCode}/Taldaza/Invoices/{distributor}";

    public HomeViewModel(string orgCode, List<DistributorSummary> distributorSummaries)
    {
        OrgCode = orgCode;

        // OrgCode is assigned first because each row's link is built from it. Rows keep the input
        // order.
        foreach (var x in distributorSummaries.Select(distributorSummary => GetDistributorInfo(distributorSummary, OrgCode)))
        {
            DistributorDetails.Add(x);
        }
    }

    private static DistributorInfo GetDistributorInfo(DistributorSummary summary, string OrgCode)
    {
        return new DistributorInfo
        {
            DistributorName = summary.DistributorName,            
            InvoicesDue = summary.InvoicesDue,
            NextDueDate = summary.NextDueDate,
            DueAmount = summary.DueAmount,
            DisputedAmount = summary.DisputedAmount,
            Url = GetCaseHref(OrgCode, summary.DistributorName)
        };
    }

    public class DistributorInfo
    {
        public string DistributorName { get; set; } = string.Empty;
        public int InvoicesDue { get; set; }
        public DateOnly? NextDueDate { get; set; }
        public decimal DueAmount { get; set; }
        public decimal DisputedAmount { get; set; }
        /// <summary>
        /// Reads the first character, so DistributorName must be non-empty when this is read.
        /// </summary>
        public string AvatarText { get => char.ToUpper(this.DistributorName[0]).ToString(); }
        /// <summary>
        /// Rounds to two places, but the "C0" format then shows no decimals.
        /// </summary>
        public string DueAmountText { get => CurrencyHelper.FormatCurrency(Math.Round(DueAmount, 2), "C0"); }
        public string DisputedText { get => CurrencyHelper.FormatCurrency(Math.Round(DisputedAmount, 2), "C0"); }
        public string Url { get; set; } = string.Empty;
        /// <summary>
        /// Days from NextDueDate to today: a date three days ago gives 3, a future date is
        /// negative, and no date gives 0.
        /// </summary>
        public int NumberOfDaysInDue { get => !NextDueDate.HasValue ? 0 : ((DateOnly.FromDateTime(DateTime.Today).ToDateTime(TimeOnly.MinValue)) - NextDueDate.Value.ToDateTime(TimeOnly.MinValue)).Days; }
        public Color AvatarColor()
        {
            // A null NextDueDate makes this comparison false, so it falls through to the final
            // Success.
            if (DueAmount == 0 && NextDueDate < DateTime.Today.ToDateOnly())
            {
                return Color.Success;
            }
            if (DueAmount > 0 && NextDueDate.HasValue)
            {
                // Only more than one day overdue is Error. Due yesterday, today or later is
                // Warning.
                if (NumberOfDaysInDue > 1)
                {
                    return Color.Error;
                }
                return Color.Warning;
            }

            return Color.Success;
        }
    }
}
