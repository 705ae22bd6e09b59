using FluentValidation;
using MudBlazor;
using BraroLio.Settlements.FrontEnd.SharedServices.Common;
using BraroLio.Settlements.FrontEnd.SharedServices.Models.Criminal;
using BraroLio.Settlements.FrontEnd.SharedServices.Models.GeneralInformation;
using BraroLio.Settlements.FrontEnd.SharedModel.ViewAPI;
using static MudBlazor.CategoryTypes;

namespace BraroLio.Settlements.FrontEnd.Pages.Case;

public partial class CaseAddEdit
{
}
