/*
 * DTO shapes for account products, where only the item shape carries data: a product paired with a
 * date range.
 */
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface;

public class AccountProductDataDto
{
}

public class AccountProductItemDto
{
    public DateRange DateRange { get; set; }
    public ProductDataDto Product { get; set; }
}

public class AccountProductUpdateDto
{
}

public class AccountProductQueryDto : QueryRequest
{
}

public class AccountProductNodeDto
{
}
