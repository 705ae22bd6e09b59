/*
 * Declares the wholesale price DTO set. All of them are empty shells except WholeSalePriceIDto,
 * which pairs a state with a nested Result holding availability, price and the last update time.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface
{
    public class WholeSalePriceDataDto
    {
    }

    public class WholeSalePriceUpdateDto
    {
    }

    public class WholeSalePriceQueryDto : QueryRequest
    {
    }

    public class WholeSalePriceNodeDto
    {
    }

    public class WholeSalePriceCreateDto
    {
    }
    public class WholeSalePriceCreateValidator : AbstractValidator<Interface.WholeSalePriceCreateDto>
    {

    }

    public class WholeSalePriceQueryRequestValidator : QueryRequestValidator<WholeSalePriceQueryDto>
    {
    }


    /// <summary>
    /// State is set once at construction. ReturnedData starts as a new Result with DataAvailable
    /// false and no price or date until a caller fills it in.
    /// </summary>
    public class WholeSalePriceIDto(string state)
    {
        public string State { get; init; } = state;
        public Result ReturnedData { get; set; } = new Result();

        public class Result
        {
            public bool DataAvailable { get; set; }
            public decimal? Price { get; set; }
            public DateTime? LastUpdated { get; set; }
        }
    }
}
