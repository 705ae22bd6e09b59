/*
 * Holds five optional monetary totals in a class nested inside the charges tab's partial class;
 * each amount is a nullable decimal, so an unset total stays null rather than zero.
 */
using MudBlazor;
using FluentValidation;
using BraroLio.Settlements.FrontEnd.Services.Models;
using BraroLio.Settlements.FrontEnd.SharedServices.Models.GeneralInformation;

namespace BraroLio.Settlements.FrontEnd.Pages.CaseComponents.CaseCharges;

public partial class CaseChargesTab
{
    public class DepartureReasonFooter
    {
        public decimal? SumAmount { get; set; }
        public decimal? FeeAmount { get; set; }
        public decimal? AdvanceAmount { get; set; }
        public decimal? BalanceAmount { get; set; }
        public decimal? ClaimAmount { get; set; }
    }
}
