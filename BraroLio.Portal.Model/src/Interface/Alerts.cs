/*
 * Alert shapes: a listing row holding type, delivery method and group as strings, a create request
 * typed with enums that targets a purchase group, a product period and a set of users, related
 * user and tranche lookups, and validators that define no rules of their own.
 */
using FluentValidation;
using BraroLio.Portal.Model.Enums;
namespace BraroLio.Portal.Model.Interface;

public class AlertDataDto
{
    public int AlertId { get; set; }

    public DateTime CreatedDate { get; set; }

    public string AlertType { get; set; }

    public string DeliveryMethod { get; set; }

    public string PpGroup { get; set; }
}

public class AlertCreateDto
{
    /// <summary>
    /// Starts as an empty list, so callers can add users without a null check.
    /// </summary>
    public List<UserGroup> UserGroups { get; set; } = new();

    public int? AlertId { get; set; }

    public int PurchaseGroupId { get; set; }
    public int ProductPeriodId { get; set; }
    public DeliveryMethodTypeEnum DeliveryMethodTypeId { get; set; }
    public AlertTypeEnum AlertTypeId { get; set; }
    public AlertConditionTypeEnum AlertConditionTypeId { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public decimal AlertValue { get; set; }

}

public class RelatedAlert
{
    public List<UserGroup> UserGroups { get; set; } = new();

    public List<PpTranch> PpTranches { get; set; } = new();

}
public class UserGroup
{
    public int UserLoginId { get; set; }
    public string UserLoginName { get; set; }
}
public class PpTranch
{
    public int ProductPeriodId { get; set; }
    public string ProductCode { get; set; }
}

public class AlertUpdateDto
{
}

public class AlertQueryDto : QueryRequest
{
    public int? AlertId { get; set; }
}

public class AlertItemDto
{
    /// <summary>
    /// Starts as an empty list, so an item with no alerts serialises as an empty collection.
    /// </summary>
    public List<AlertDataDto> Alerts { get; set; } = new List<AlertDataDto>();
}

public class AlertCreateDtoValidator : AbstractValidator<AlertCreateDto>
{
    public AlertCreateDtoValidator()
    {

    }
}
public class AlertUpdateDtoValidator : AbstractValidator<AlertUpdateDto>
{
    public AlertUpdateDtoValidator()
    {
    }
}

/// <summary>
/// Derives from QueryRequestValidator, so whatever rules the base constructor adds still apply,
/// while this class adds none.
/// </summary>
public class AlertQueryRequestValidator : QueryRequestValidator<AlertQueryDto>
{
    public AlertQueryRequestValidator()
    {
    }
}
