using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    /// <summary>
    /// Validation C# class for PpProductDTO query 
    /// </summary>
    public class PpProductQueryDtoValidator : AbstractValidator<PpProductQueryDto> {}
}
