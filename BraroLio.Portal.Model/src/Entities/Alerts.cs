/*
 * Entity classes for alerts. An Alert ties a purchase group and a product period to a user login,
 * and adds a delivery method, an alert type, a condition, a threshold value and an expiry date.
 * The two lookup classes hold the names behind the enum-typed ids. Each enum id on Alert is the
 * foreign key that a [ForeignKey] navigation names. The lookup side keys on the same enum type, so
 * the enum values are the stored ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.Portal.Model.Entities.Base;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

public class Alert : ICreatedBy
{
    [Key]
    public int Id { get; set; }

    public int PurchaseGroupId
    {
        get;
        set;
    }

    [ForeignKey(nameof(PurchaseGroupId))]
    public virtual PurchaseGroup? PurchaseGroup
    {
        get;
        set;
    }

    public int ProductPeriodId
    {
        get;
        set;
    }

    [ForeignKey(nameof(ProductPeriodId))]
    public virtual ProductPeriod? ProductPeriod
    {
        get;
        set;
    }
    /// <summary>
    /// UserLoginId has no navigation property in this class, so nothing here links it to a user
    /// row.
    /// </summary>
    public int UserLoginId
    {
        get;
        set;
    }

    /// <summary>
    /// Starts as an empty list, so UserAlert rows can be added to a new Alert without a null check.
    /// </summary>
    public virtual ICollection<UserAlert> UserAlerts { get; set; } = new List<UserAlert>();

    public DeliveryMethodTypeEnum DeliveryMethodTypeId
    {
        get;
        set;
    }

    [ForeignKey(nameof(DeliveryMethodTypeId))]
    public virtual DeliveryMethodType? DeliveryMethod
    {
        get;
        set;
    }

    public AlertTypeEnum AlertTypeId
    {
        get;
        set;
    }

    [ForeignKey(nameof(AlertTypeId))]
    public virtual AlertType? AlertType
    {
        get;
        set;
    }

    public AlertConditionTypeEnum AlertConditionTypeId
    {
        get;
        set;
    }

    [ForeignKey(nameof(AlertConditionTypeId))]
    public virtual AlertConditionType? AlertConditionType
    {
        get;
        set;
    }

    /// <summary>
    /// Stored as decimal(18, 4), which allows up to 14 digits before the point and 4 after, so a
    /// value such as 2.123456 keeps only four decimal places.
    /// </summary>
    [Column(TypeName = "decimal(18, 4)")]
    public decimal AlertValue
    {
        get;
        set;
    }

    /// <summary>
    /// Not nullable, so an alert whose expiry was never set carries DateTime.MinValue.
    /// </summary>
    public DateTime ExpiryDate
    {
        get;
        set;
    }

    public string? CreatedBy { get; set; }

    public string? CreatedName { get; set; }

    public DateTime CreatedUtc { get; set; }
}

/// <summary>
/// Lookup keyed by the enum itself, so each AlertConditionTypeEnum value used by an Alert must
/// exist as a row; Name is limited to 50 characters.
/// </summary>
public class AlertConditionType
{
    [Key]
    public AlertConditionTypeEnum AlertConditionTypeId
    {
        get;
        set;
    }

    [StringLength(50)]
    public string? Name
    {
        get;
        set;
    }

    public virtual ICollection<Alert> Alerts { get; set; } = new List<Alert>();
}

/// <summary>
/// Lookup for AlertTypeId, keyed and length-limited the same way as AlertConditionType.
/// </summary>
public class AlertType
{
    [Key]
    public AlertTypeEnum AlertTypeId
    {
        get;
        set;
    }

    [StringLength(50)]
    public string? Name
    {
        get;
        set;
    }

    public virtual ICollection<Alert> Alerts { get; set; } = new List<Alert>();
}
