/*
 * Carries dashboard query filters by group and product name on top of QueryRequest. Both filters
 * are optional, and the validator declares no rules.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PpDashboardQueryDto : QueryRequest
    {
        public string? GroupName { get; set; }     
        public string? ProductName { get; set; }   
    }

    public class PpDashboardQueryDtoValidator : AbstractValidator<PpDashboardQueryDto>
    {
        public PpDashboardQueryDtoValidator() 
        { 
        }
    }
}
