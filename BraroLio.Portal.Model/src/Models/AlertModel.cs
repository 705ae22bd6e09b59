using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Models;

/// <summary>
/// Dto class to be used for alert notifications
/// </summary>
public class AlertNotificationDto
{
    public decimal AlertValue { get; set; }

    public int ProductPeriodId { get; set; }

    public int PurchaseGroupId { get; set; }

    /// <summary>
    /// An enum specifying the alert condition type
    /// </summary>
    public AlertConditionTypeEnum AlertConditionTypeId { get; set; }

    public AlertTypeEnum AlertTypeId { get; set; }

    public string? PpTranch { get; set; }

    public DeliveryMethodTypeEnum DeliveryMethodTypeId { get; set; }

    /// <summary>
    /// Starts empty rather than null, so recipients can be added without a null check.
    /// </summary>
    public List<UserAlertDto> UserAlerts { get; set; } = [];
}

/// <summary>
/// Defines a user's contact details, also provides personal detail of the user to be utilised in email notifications 
/// </summary>
public class UserAlertDto
{
    /// <summary>
    /// Any contact field may be null.
    /// </summary>
    public string? Email { get; set; }

    public string? Name { get; set; }

    public string? PhoneNumber { get; set; }
}
