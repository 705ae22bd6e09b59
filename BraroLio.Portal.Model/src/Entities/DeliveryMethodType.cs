/*
 * Lookup row keyed by each DeliveryMethodTypeEnum value itself, with a name of up to 50 characters
 * and the alerts that use that method.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

public class DeliveryMethodType
{
    [Key]
    public DeliveryMethodTypeEnum DeliveryMethodTypeId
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
